/*
 * Unwraps the tapped item from the ItemTappedEventArgs passed in, so the binding target gets the
 * item itself rather than the event arguments.
 */
using System;
using Xamarin.Forms;

namespace Evravan.Forms.Converters
{
    /// <summary>
    /// Ein ItemTappedEventArgs Event wird in den Item Wert umgewandelt.
    /// </summary>
    public class ItemTappedEventArgsConverter : IValueConverter
    {
        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var eventArgs = value as ItemTappedEventArgs;
            // Null or any other type throws ArgumentException naming the value parameter instead
            // of returning null.
            if (eventArgs == null)
            {
                throw new ArgumentException("Expected value to be of type ItemTappedEventArgs", nameof(value));
            }

            return eventArgs.Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
