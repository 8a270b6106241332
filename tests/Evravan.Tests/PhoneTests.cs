using System;
using System.IO;
using Evravan.Forms;
using Evravan.Forms.Services;
using Evravan.Phone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evravan.Tests
{
    /// <summary>
    /// Starts the app as the phone does, with the app's files in fresh folders of this test run.
    /// </summary>
    public static class TestPhone
    {
        public static readonly string Files = Path.Combine(Path.GetTempPath(), "evravan-tests-" + Guid.NewGuid().ToString("N"));

        static TestPhone()
        {
            Environment.SetEnvironmentVariable("EVRAVAN_FILES", Path.Combine(Files, "files"));
            Environment.SetEnvironmentVariable("EVRAVAN_EXTERNAL_FILES", Path.Combine(Files, "external"));
        }

        /// <summary>
        /// Starts the app afresh. The app a test before left running is first brought to rest as
        /// Close connection leaves it: all its pages closed, which ends their polls and
        /// subscriptions, and the device let go; only then does the new start begin.
        /// </summary>
        public static Phone.Phone Start(string file = null)
        {
            if (Screen.Page != null)
            {
                var running = new Phone.Phone();
                running.OnMain(() => IoC.Get<ICustomNavigationService>().ClearStackAndNavigateAsync("StartPage"));
                running.OnMain(() => IoC.Get<IDriveControlService>().Device?.Disconnect());
                Assert.True(running.WaitFor(() => IoC.Get<IDriveControlService>().Device?.IsConnected != true), running.Show());
            }
            return Phone.Phone.Start(file);
        }

        /// <summary>Starts the app and connects to the controller stand-in, up to the home page.</summary>
        public static Phone.Phone Connect()
        {
            var phone = Start();
            Assert.True(phone.WaitFor("Demo mode"), phone.Show());
            phone.Do("tap Connect to a device");
            Assert.True(phone.WaitFor("VSD+ 0001"), phone.Show());
            phone.Do("tap VSD+ 0001");
            Assert.True(phone.WaitFor("Next service", 30), phone.Show());
            return phone;
        }
    }

    public class StartTests
    {
        [Fact]
        public void Start_page_shows_the_three_options_and_the_version_of_the_manifest()
        {
            var phone = TestPhone.Start();

            Assert.True(phone.WaitFor("Demo mode"), phone.Show());
            var screen = phone.Show();
            Assert.Contains("Connect to a device", screen);
            Assert.Contains("Open a data record", screen);
            Assert.Contains("1.0.0", screen);
        }

        [Fact]
        public void Language_chosen_is_kept_and_the_next_start_shows_its_texts()
        {
            var phone = TestPhone.Start();
            phone.OnMain(() => IoC.Get<ILanguageService>().SelectedLanguage = SupportedLanguage.German);

            phone = TestPhone.Start();

            Assert.True(phone.WaitFor("Demomodus"), phone.Show());
            phone.OnMain(() => IoC.Get<ILanguageService>().SelectedLanguage = SupportedLanguage.English);
        }
    }
}
