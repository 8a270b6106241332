using System.IO;
using System.Text.Json;
using Android.App;
using Evravan.Forms.Services;

namespace Evravan.Forms.Droid.Services
{
    /// <summary>
    /// Keeps the selected language and the crash-report consent across app starts, in a small JSON
    /// file in the app's files folder. Every change is written at once.
    /// </summary>
    public class PersistentStorageService : IPersistentStorageService
    {
        private const string FileName = "settings.json";

        private readonly string _path;
        private readonly Settings _settings;

        public PersistentStorageService(Activity activity)
        {
            _path = Path.Combine(activity.FilesDir.AbsolutePath, FileName);
            // A missing file is a first start: no language chosen and no consent given.
            _settings = File.Exists(_path)
                ? JsonSerializer.Deserialize<Settings>(File.ReadAllText(_path))
                : new Settings();
        }

        public SupportedLanguage? GetSelectedLanguage() => _settings.SelectedLanguage;

        public void SelectLanguage(SupportedLanguage language)
        {
            _settings.SelectedLanguage = language;
            Save();
        }

        public bool CrashlyticsActivated
        {
            get => _settings.CrashlyticsActivated;
            set
            {
                _settings.CrashlyticsActivated = value;
                Save();
            }
        }

        private void Save()
        {
            File.WriteAllText(_path, JsonSerializer.Serialize(_settings));
        }

        private class Settings
        {
            public SupportedLanguage? SelectedLanguage { get; set; }

            public bool CrashlyticsActivated { get; set; }
        }
    }
}
