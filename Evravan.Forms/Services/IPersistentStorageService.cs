namespace Evravan.Forms.Services
{
    /// <summary>
    /// Stores informations persistent.
    /// </summary>
    public interface IPersistentStorageService
    {
        /// <summary>
        /// Gets the stored selected language.
        /// </summary>
        /// <returns></returns>
        SupportedLanguage? GetSelectedLanguage();

        /// <summary>
        /// Stores the selected language.
        /// </summary>
        /// <param name="language"></param>
        void SelectLanguage(SupportedLanguage language);

        /// <summary>
        /// Stores the user's crash-reporting consent across app starts.
        /// </summary>
        bool CrashlyticsActivated { get; set; }
    }
}
