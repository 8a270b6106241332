/*
 * Binding converter that shows a number of seconds as hh:mm:ss. When a converter parameter is
 * given, it passes that text through LanguageConverter as the first format argument.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Evravan.Forms.Services;

namespace Evravan.Forms.Converters
{
    public class TimestampConverter : IValueConverter
    {
        readonly ILanguageService _languageService;

        public TimestampConverter(ILanguageService languageService)
        {
            _languageService = languageService;
        }

        public object Convert(object value, Type _, object parameter, CultureInfo __)
        {
            var timeString = GetFormattedTimestamp(value);
            if (parameter == null) return timeString;

            // A new LanguageConverter is built on each call, so parameter "Key,x" yields
            // GetUI("Key", time, "x").
            var langConverter = new LanguageConverter(_languageService);
            return langConverter.Convert(timeString, null, parameter, null);
        }

        /// <summary>
        /// Example: 3725 seconds gives 01:02:05. Hours are not wrapped at 24, so 90000 seconds
        /// gives 25:00:00. No value, or text that is not a number, gives "00:00:00".
        /// </summary>
        public static string GetFormattedTimestamp(object value)
        {
            // Parsing uses the current culture, so a decimal separator in the text must follow the
            // device setting.
            if (!double.TryParse(value?.ToString(), out double seconds)) return "00:00:00";

            var t = TimeSpan.FromSeconds(seconds);
            var s = t.Seconds;
            var m = t.Minutes;
            // Hours are what remains after removing seconds and minutes, so whole days add to the
            // hours. Any leftover fraction of a second is too small to change the rounded hour.
            var h = (t - TimeSpan.FromSeconds(s) - TimeSpan.FromMinutes(m)).TotalHours;
            return $"{h:00}:{m:00}:{s:00}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
