using System;
using System.Reactive.Linq;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Xamarin.Forms;

namespace Evravan.Tests
{
    /// <summary>
    /// Stands in for the language texts (asset files) in rule tests: every text is its key.
    /// </summary>
    public class KeyTexts : ILanguageService
    {
        public string GetUI(string key, params object[] args) => key;
        public string GetProtocol(string key, params object[] args) => key;
        public string GetParamterName(Parameter parameter) => parameter.UsrName;
        public WebViewSource GetImprint() => null;
        public WebViewSource GetDataPrivacy() => null;
        public SupportedLanguage SelectedLanguage { get; set; }
        public Parameter Parameter257 { set { } }
        public IObservable<SupportedLanguage> LanguageChanged => Observable.Never<SupportedLanguage>();
    }
}
