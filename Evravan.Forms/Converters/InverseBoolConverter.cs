/*
 * Negates a bound bool in both binding directions, so ConvertBack undoes Convert.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Evravan.Forms.Converters
{
    /// <summary>
    /// Ein Bool wird invertiert
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any non-bool value yields false rather than true, so a missing source value
            // reads as false.
            if (!(value is bool))
                return false;

            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool))
                return false;

            return !(bool)value;
        }
        #endregion
    }
}
