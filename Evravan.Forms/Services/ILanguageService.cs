using Evravan.Forms.Models;
using System;
using Xamarin.Forms;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Translations for the UI and the device. The selected language persists and notifies
    /// LanguageChanged when it changes.
    /// </summary>
    public interface ILanguageService
    {
        /// <summary>
        /// Converts a string (device defined), if the string is not containing a valid key it's returned as is.
        /// If the key is valid it returns the translation for the selected language if available otherwise its converted to string format invariant.
        /// Supports format strings: i.e. `Voltage '{0}' must be at least {1} Volt` where '{0}' & '{1}' are the parameter given to the key `Voltage`.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        string GetUI(string key, params object[] args);

        /// <summary>
        /// Same as GetUI
        /// </summary>
        /// <param name="key"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        string GetProtocol(string key, params object[] args);

        /// <summary>
        /// Determines the name for the current (set) language for a given value
        /// </summary>
        /// <param name="parameter">The paramter for which the name shall be retrieved</param>
        /// <returns>The name in the current Language or if not available in English or if not available in German</returns>
        string GetParamterName(Parameter parameter);

        /// <summary>
        /// Return a Url containing the Imprint for the corresponding Device. If not available for a special one returns the general Imprint.
        /// </summary>
        /// <returns>A WebViewSource containing the Imprint included in app</returns>
        WebViewSource GetImprint();

        /// <summary>
        /// Return a Url containing the DataPrivacy for the corresponding Device. If not available for a special one returns the general Imprint.
        /// </summary>
        /// <returns>A WebViewSource containing the DataPrivacy included in app</returns>
        WebViewSource GetDataPrivacy();

        /// <summary>
        /// Setting this changes every text returned afterwards.
        /// </summary>
        SupportedLanguage SelectedLanguage { get; set; }

        Models.Parameter Parameter257 { set; }//Proxy for setting Paramter 257 - This is necessary for setting the right url for Imprint and DataPrivacy

        /// <summary>
        /// Subscribers re-translate visible text when this fires.
        /// </summary>
        IObservable<SupportedLanguage> LanguageChanged { get; }
    }
}
