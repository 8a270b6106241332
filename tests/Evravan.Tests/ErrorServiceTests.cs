/*
 * Checks how the error service builds the error page's list items from a history and from active
 * and latched error lists. The error names come from a real language service, which reads device
 * texts served from memory, so each name goes through the actual lookup. The shared history
 * fixture holds three entries, newest first. Error 33 appears twice in it so the tests can tell
 * which entry an item keeps.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Evravan.Forms;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Evravan.Tests
{
    /// <summary>
    /// The error page's lists, with names from the real language service reading device texts.
    /// </summary>
    public class ErrorServiceTests
    {
        /// <summary>
        /// Tab-separated column row: key, id, value, then the English and German texts. Every file
        /// the fake opens starts with it, so even a file without rows can be parsed as a table.
        /// </summary>
        private const string Header = "key\tid\tvalue\ten\tde\n";

        private class Constants : CoreConstants
        {
        }

        /// <summary>
        /// Always reports English, so names are taken from the "en" column; selecting a language
        /// has no effect.
        /// </summary>
        private class Storage : IPersistentStorageService
        {
            public SupportedLanguage? GetSelectedLanguage() => SupportedLanguage.English;
            public void SelectLanguage(SupportedLanguage language) { }
            public bool CrashlyticsActivated { get; set; }
        }

        /// <summary>
        /// The OS service is needed only for OpenAppFile; the other members return fixed values.
        /// </summary>
        private class Files : AbstractOSService
        {
            public override string PreferredSystemLocalization => "en";
            public override void HideKeyboard() { }
            public override Task<bool> SendMail(string recipient, string title, string body, Stream attachment) => Task.FromResult(false);
            public override string GetAppVersion() => "";

            /// <summary>
            /// Only the device texts file has rows, for error ids 5 and 33 with an empty value
            /// column; any other file comes back as the header alone, an empty table.
            /// </summary>
            public override Stream OpenAppFile(string name) => new MemoryStream(Encoding.UTF8.GetBytes(
                name == LanguageService.DeviceTextsPath
                    ? Header + "error\t5\t\tOvervoltage\tÜberspannung\nerror\t33\t\tEarth fault\tErdschluss\n"
                    : Header));
        }

        /// <summary>
        /// A real ErrorService over a real LanguageService, so names are resolved exactly as in the
        /// app; NullLogger discards all log output.
        /// </summary>
        private readonly ErrorService _service = new ErrorService(
            new LanguageService(NullLogger.Instance, new Storage(), new Files(), new LangFileDeserializerService(new Constants())));

        // Newest first, as the error page hands it over.
        private readonly List<ErrorInfo> _history = new List<ErrorInfo>
        {
            new ErrorInfo { fehlercode = 33, time_stamp = 200 },
            new ErrorInfo { fehlercode = 5, time_stamp = 150 },
            new ErrorInfo { fehlercode = 33, time_stamp = 100 }
        };

        /// <summary>
        /// Error 5 is both active and latched but appears once, marked active. Error 33 is latched
        /// only and appears after it with its newest history timestamp, 200 rather than 100.
        /// </summary>
        [Fact]
        public void Active_errors_come_first_and_latched_ones_only_once_each_with_its_latest_history_entry()
        {
            var active = new List<CurrentError> { new CurrentError(5, ErrorType.Appl, 0x10) };
            // Repeating error 5 here forces the merge to drop a latched error that is already
            // active.
            var latched = new List<CurrentError> { new CurrentError(5, ErrorType.Appl, 0x10), new CurrentError(33, ErrorType.LE, 0x2) };

            var items = _service.CreateActErrors(_history, active, latched).ToList();

            // Error 5 has one history entry (time 150), and error 33's newest entry is at time
            // 200, which comes from index 0 of the history.
            Assert.Equal(new[] { (5u, "Overvoltage", true, 150u), (33u, "Earth fault", false, 200u) },
                items.Select(x => (x.Number, x.Name, x.IsAct, x.Timestamp)));
            // The item holds the history object itself, not a copy, so the entry kept for 33 is
            // index 0.
            Assert.Same(_history[0], items[1].Error);
            // The two-argument overload, with no active errors and only error 33 latched, yields a
            // single item that is not active.
            Assert.Equal(new[] { false }, _service.CreateActErrors(new List<CurrentError>(), latched.Skip(1).ToList()).Select(x => x.IsAct));
        }

        [Fact]
        public void History_lists_every_entry_in_order_and_none_as_active()
        {
            var items = _service.CreateHistoryErrors(_history).ToList();

            // Order and duplicates are kept exactly as given: both entries for 33 stay, and IsAct
            // is false for every history item.
            Assert.Equal(new[] { (33u, "Earth fault", false, 200u), (5u, "Overvoltage", false, 150u), (33u, "Earth fault", false, 100u) },
                items.Select(x => (x.Number, x.Name, x.IsAct, x.Timestamp)));
            // The third item wraps the third history entry itself, the older one for error 33.
            Assert.Same(_history[2], items[2].Error);
        }
    }
}
