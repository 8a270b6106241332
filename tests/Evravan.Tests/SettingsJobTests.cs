/*
 * Tests settings reached from the demo's menu: expert mode behind a password, the language flag,
 * and the imprint and data privacy pages with the crash report switch. Demo restarts the app into
 * demo mode and waits for the menu button, and Menu opens the menu and taps one item. Choices that
 * are stored are set back at the end of a test, since all starts in a run share the same files
 * folder.
 */
using System.Linq;
using System.Reactive.Linq;
using Evravan.Forms;
using Evravan.Forms.Services;
using Xunit;

namespace Evravan.Tests
{
    /// <summary>
    /// Expert mode, language, imprint and data privacy, from the menu of the demo.
    /// </summary>
    public class SettingsJobTests
    {
        private static Phone.Phone Demo()
        {
            var phone = TestPhone.Start();
            Assert.True(phone.WaitFor("Demo mode"), phone.Show());
            phone.Do("tap Demo");
            Assert.True(phone.WaitFor("[menu]", 30), phone.Show());
            return phone;
        }

        private static void Menu(Phone.Phone phone, string item)
        {
            phone.Do("tap menu");
            // Waiting for the item first keeps the tap from coming before the menu shows it.
            Assert.True(phone.WaitFor(item), phone.Show());
            phone.Do("tap " + item);
        }

        [Fact]
        public void Expert_mode_needs_the_password_shows_expert_groups_and_going_off_leaves_a_hidden_page()
        {
            var phone = Demo();
            // Actual values needs the expert level from here on.
            phone.OnMain(() => IoC.Get<IDriveControlTwin>().HmiParameter.First(p => p.Index == 1).PwlRd = 3);
            Menu(phone, "Parameters");
            // Group 22 is listed without expert mode; group 23 is looked for once it is on.
            Assert.True(phone.WaitFor("( Group 22 )"), phone.Show());

            // (off) is the expert switch in the menu.
            Menu(phone, "(off)");
            Assert.True(phone.WaitFor("Enter the password."), phone.Show());
            phone.Do("type - 1234");
            phone.Do("tap OK");
            // 1234 is refused and expert mode stays off; 4711 is then accepted.
            Assert.True(phone.WaitFor("Wrong password"), phone.Show());
            Assert.False(phone.OnMain(() => IoC.Get<IExpertModeStatefulService>().Activated.FirstAsync().Wait()));
            phone.Do("type - 4711");
            phone.Do("tap OK");

            Assert.True(phone.WaitFor("Expert mode activated"), phone.Show());
            Assert.True(phone.WaitFor("( Group 23 )"), phone.Show());
            Menu(phone, "Actual values");
            Assert.True(phone.WaitFor("== Actual values =="), phone.Show());
            // Turning expert mode off on Actual values, which now needs the expert level, leaves
            // that page and lands on Home.
            Menu(phone, "(on)");
            Assert.True(phone.WaitFor("== Home =="), phone.Show());
            Assert.False(phone.OnMain(() => IoC.Get<IExpertModeStatefulService>().Activated.FirstAsync().Wait()));
        }

        [Fact]
        public void German_chosen_from_the_flag_is_stored_applied_and_kept_after_a_restart()
        {
            var phone = Demo();
            Menu(phone, "lang_en");
            Assert.True(phone.WaitFor("German"), phone.Show());
            phone.Do("tap German");
            phone.Do("tap Select");

            Assert.True(phone.WaitFor("== Startseite =="), phone.Show());
            // The language is stored, and the restart reads it back, so the start page comes up in
            // German.
            Assert.Equal(SupportedLanguage.German, phone.OnMain(() => IoC.Get<IPersistentStorageService>().GetSelectedLanguage()));
            phone = TestPhone.Start();
            Assert.True(phone.WaitFor("Demomodus"), phone.Show());
            // English is set back so later tests find the English texts.
            phone.OnMain(() => IoC.Get<ILanguageService>().SelectedLanguage = SupportedLanguage.English);
        }

        [Fact]
        public void Imprint_and_privacy_show_their_pages_and_the_crash_report_choice_is_read_at_the_next_start()
        {
            var phone = Demo();
            Menu(phone, "Imprint");
            Assert.True(phone.WaitFor("placeholder for the imprint"), phone.Show());
            Menu(phone, "Data privacy");
            Assert.True(phone.WaitFor("placeholder for the data privacy statement"), phone.Show());

            // Tapping (off) turns crash reporting on; the value is read again after the restart
            // through Demo.
            phone.Do("tap (off)");
            Assert.True(phone.OnMain(() => IoC.Get<IPersistentStorageService>().CrashlyticsActivated));

            phone = Demo();
            Assert.True(phone.OnMain(() => IoC.Get<IPersistentStorageService>().CrashlyticsActivated));
            Menu(phone, "Data privacy");
            Assert.True(phone.WaitFor("(on)"), phone.Show());
            // Tapping (on) turns it off again for later tests.
            phone.Do("tap (on)");
        }
    }
}
