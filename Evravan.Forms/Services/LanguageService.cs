/*
 * Holds the current UI language and the three text tables loaded for it: app texts, device
 * (protocol) texts and whitelabel texts. From these tables it serves formatted texts, HTML pages
 * and parameter names. The constructor restores the stored language, or derives one from the
 * system locale on first run. Setting SelectedLanguage stores the choice, reloads all three tables
 * and then pushes the new value to LanguageChanged subscribers. A whitelabel entry overrides the
 * Ui or Protocol entry with the same key.
 */
using Evravan.Forms.Models;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Reactive.Subjects;
using Xamarin.Forms;
using static Evravan.Forms.Services.SupportedLanguageMethods;

namespace Evravan.Forms.Services
{
    public class LanguageService : ILanguageService
    {
        public const string AppTextsPath = "Text/multilang.apptexts.csv";
        public const string DeviceTextsPath = "Text/multilang.devicetexts.csv";
        public const string WhitelabelTextsPath = "Text/multilang.whitelabeltexts.csv";
        private readonly LangDictionary _dictionary = new LangDictionary();
        /// <summary>
        /// A plain Subject keeps no value, so subscribers only see language changes that happen
        /// after they subscribe.
        /// </summary>
        private readonly Subject<SupportedLanguage> _languageSubject = new Subject<SupportedLanguage>();
        private readonly ILogger _logger;
        private readonly IPersistentStorageService _persistentStorageService;
        private readonly IOSService _osService;
        private readonly ILangFileDeserializerService _langFileDeserializerService;
        private SupportedLanguage _selectedLanguage;
        /// <summary>
        /// These hold parameter 257's names with NUL characters removed; GetParamterName compares
        /// them with the current locale code.
        /// </summary>
        string _parameter257DefName;
        string _parameter257UsrName;
        Parameter _parameter257;

        public LanguageService(ILogger logger, IPersistentStorageService persistentStorageService , IOSService osService, ILangFileDeserializerService langFileDeserializerService)
        {
            _logger = logger;
            _persistentStorageService = persistentStorageService;
            _osService = osService;
            _langFileDeserializerService = langFileDeserializerService;
            var selectedLanguage = _persistentStorageService.GetSelectedLanguage();
            if (!selectedLanguage.HasValue)
            {
                // This goes through the SelectedLanguage setter, so the derived language is also
                // stored, the tables are loaded, and the change is published before anything can
                // have subscribed.
                PerformInitialLanguageSetup();
            }
            else
            {
                _selectedLanguage = selectedLanguage.Value;
                ReloadLanguageDictionary();
            }
        }


        public string GetUI(string key, params object[] args)
        {
            if (_dictionary.Whitelabel != null && _dictionary.Whitelabel.ContainsKey(key))
                return GetWhitelabel(key, args);

            // A key missing from Ui throws KeyNotFoundException. The args fill the {0}, {1}
            // placeholders; for example, Statusbar_Status_OperatingManual receives the status text
            // as {0}.
            return string.Format(_dictionary.Ui[key], args);
        }

        public string GetProtocol(string key, params object[] args)
        {
            if (_dictionary.Whitelabel != null && _dictionary.Whitelabel.ContainsKey(key))
                return GetWhitelabel(key, args);

            return string.Format(_dictionary.Protocol[key], args);
        }

        string GetWhitelabel(string key, params object[] args)
        {
            return string.Format(_dictionary.Whitelabel[key], args);
        }

        public WebViewSource GetImprint()
        {
            // For example, German gives "imprint_de.html", which GetHtml reads from the "Html/"
            // folder.
            var name = "imprint_" + SelectedLanguage.LocaleFromLanguage() + ".html";
            return GetHtml(name);
        }

        public WebViewSource GetDataPrivacy()
        {
            var name = "dataPrivacy_" + SelectedLanguage.LocaleFromLanguage() + ".html";
            return GetHtml(name);
        }

        public SupportedLanguage SelectedLanguage
        {
            get => _selectedLanguage;
            set
            {
                // The field must be set before ReloadLanguageDictionary runs, because the reload
                // reads SelectedLanguage. OnNext comes last, so subscribers that react by fetching
                // texts already get the new tables.
                _persistentStorageService.SelectLanguage(value);
                _selectedLanguage = value;
                ReloadLanguageDictionary();
                _languageSubject.OnNext(value);
            }
        }
        public Parameter Parameter257
        {
            private get => _parameter257;
            set
            {
                _parameter257 = value;
                // Removing NUL characters lets a name read from the device compare equal to a
                // locale code such as "de".
                _parameter257DefName = Parameter257?.DefName?.Replace("\0", "");
                _parameter257UsrName = Parameter257?.UsrName?.Replace("\0", "");
            }
        }

        private void PerformInitialLanguageSetup()
        {
            var systemLocalization = _osService.PreferredSystemLocalization;
            SelectedLanguage = systemLocalization.LanguageFromLocale();
        }

        private void ReloadLanguageDictionary()
        {
            // The catch only logs the error. If a later file fails, the tables loaded before it
            // keep their new texts, while the failed table and those after it keep their previous
            // ones.
            try
            {
                using (StreamReader appTextsStreamReader = new StreamReader(_osService.OpenAppFile(AppTextsPath)))
                {
                    _dictionary.Ui = _langFileDeserializerService.ParseDeviceTexts(appTextsStreamReader, SelectedLanguage);
                }

                using (StreamReader deviceTextsStreamReader = new StreamReader(_osService.OpenAppFile(DeviceTextsPath)))
                {
                    _dictionary.Protocol = _langFileDeserializerService.ParseDeviceTexts(deviceTextsStreamReader, SelectedLanguage);
                }

                using (StreamReader whitelabelTextsStreamReader = new StreamReader(_osService.OpenAppFile(WhitelabelTextsPath)))
                {
                    _dictionary.Whitelabel = _langFileDeserializerService.ParseDeviceTexts(whitelabelTextsStreamReader, SelectedLanguage);
                }
            }

            catch (Exception e)
            {
                _logger.LogError(e, "Can't reload language dictionary!");
            }
        }

        private WebViewSource GetHtml(string name)
        {
            // Any failure to open or read the file falls through to the fixed error page below, so
            // callers always get a source.
            try
            {
                var htmlSource = new HtmlWebViewSource();
                htmlSource.Html = new System.IO.StreamReader(_osService.OpenAppFile("Html/" + name)).ReadToEnd();
                return htmlSource;
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Can't get html file " + name);
            }

            return new HtmlWebViewSource() { Html = "<h1>Error: Resource not found!</h1>" };
        }

        /// <summary>
        /// The lookup order is: null gives an empty string; a whitelabel "parameter_&lt;Index&gt;"
        /// entry; the parameter's own DefName or UsrName when parameter 257's matching name equals
        /// the current locale code; the protocol "parameter_&lt;Index&gt;" text; and finally
        /// UsrName. For example, Index 12 looks up "parameter_12".
        /// </summary>
        public string GetParamterName(Parameter parameter)
        {
            if (parameter == null)
                return string.Empty;

            if(_dictionary.Whitelabel != null && _dictionary.Whitelabel.ContainsKey($"parameter_{parameter.Index}"))
                return GetWhitelabel($"parameter_{parameter.Index}");

            if (SelectedLanguage.LocaleFromLanguage() == _parameter257DefName)
                return parameter.DefName;

            if (SelectedLanguage.LocaleFromLanguage() == _parameter257UsrName)
                return parameter.UsrName;

            if (_dictionary.Protocol.ContainsKey($"parameter_{parameter.Index}"))
                return GetProtocol($"parameter_{parameter.Index}");

            return parameter.UsrName;
        }

        public IObservable<SupportedLanguage> LanguageChanged => _languageSubject;
    }
}
