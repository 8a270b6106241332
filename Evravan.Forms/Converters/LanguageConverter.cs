/*
 * Binding converter that turns a translation key, given as the converter parameter, into UI text
 * through the injected language service. The key may carry extra comma-separated arguments, and a
 * non-null bound value is put in front of them as the first format argument. Converting back
 * always throws.
 */
namespace Evravan.Forms.Converters
{
    using JetBrains.Annotations;
    using System.Globalization;
    using System.Linq;
    using System;
    using Xamarin.Forms;
    using Evravan.Forms.Services;

    public class LanguageConverter : IValueConverter
    {
        private readonly ILanguageService _languageService;

        public LanguageConverter(ILanguageService languageService)
        {
            _languageService = languageService;
        }

        public object Convert([CanBeNull] object data, Type __, [CanBeNull] object ConverterParameter,
            CultureInfo ___)
        {
            // A null or blank parameter throws ArgumentException, so every binding that uses this
            // converter must supply a key.
            var translationKey = ConverterParameter?.ToString() ?? string.Empty;

            if (string.IsNullOrWhiteSpace(translationKey))
                throw new ArgumentException($"Translation Key cannot be null/empty ('{translationKey}')",
                    nameof(ConverterParameter));

            if (data != null)
            {
                // Example: parameter "Voltage,230" with value 5 gives GetUI("Voltage", "5",
                // "230"). Here the value is passed as its text, and the split parts keep any
                // spaces around the commas.
                if (translationKey.Contains(","))
                {
                    var split = translationKey.Split(new[] { ',' });

                    var allParams = new System.Collections.Generic.List<string> { data.ToString() };
                    allParams.AddRange(split.Skip(1));

                    return _languageService.GetUI(split[0], allParams.ToArray());
                }

                // Without a comma, the value object itself is the only format argument.
                return _languageService.GetUI(translationKey, new[] { data });
            }
            else
            {
                // With no value, parameter "Voltage,230" gives GetUI("Voltage", "230").
                if (translationKey.Contains(","))
                {
                    var split = translationKey.Split(new[] { ',' });

                    return _languageService.GetUI(split[0], split.Skip(1).ToArray());
                }

                return _languageService.GetUI(translationKey);
            }
        }

        public object ConvertBack(object value, Type __, object ___, CultureInfo ____)
        {
            throw new NotImplementedException("there is no conversion from a translated text to its corresponding key");
        }
    }
}
