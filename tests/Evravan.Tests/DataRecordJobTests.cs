/*
 * UI tests that drive a scripted phone through the data record jobs: save, open, delete, e-mail,
 * open from another app, send to a controller, and listing the record folder. SaveRecord connects,
 * saves under a name and closes the connection, so each test starts on the start page with a real
 * file on disk. OpenRecord then taps through the record list to the home page in file mode. Every
 * test uses its own record name in the shared Records folder, so tests do not read each other's
 * files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evravan.Forms;
using Evravan.Forms.Services;
using Evravan.Forms.Services.FakeServices;
using Xunit;

namespace Evravan.Tests
{
    /// <summary>
    /// The data record jobs as a user does them on the phone: save, open, delete, e-mail, open
    /// from another app and send to a controller, with records the app itself writes.
    /// </summary>
    public class DataRecordJobTests
    {
        /// <summary>
        /// Folder the app writes records to, below the test phone's file root; every path check in
        /// this class goes through it.
        /// </summary>
        private static readonly string Records = Path.Combine(TestPhone.Files, "external", "files");

        /// <summary>
        /// For example, Record("saved") gives the path of saved.vsdplus in that folder, the name
        /// the app writes after OK.
        /// </summary>
        private static string Record(string name) => Path.Combine(Records, name + ".vsdplus");

        /// <summary>Connects, saves the controller's data under the name and goes back to the start.</summary>
        private static Phone.Phone SaveRecord(string name)
        {
            var phone = TestPhone.Connect();
            phone.Do("tap Save");
            // Each check passes phone.Show() as its message, so a failed wait prints the screen as
            // it stood.
            Assert.True(phone.WaitFor("Name the data record"), phone.Show());
            // Text after the "type - " prefix is typed into the name box; an empty text, as in the
            // save test, leaves the box empty.
            phone.Do("type - " + name);
            phone.Do("tap OK");
            Assert.True(phone.WaitFor("File saved"), phone.Show());
            phone.Do("tap menu");
            // Do gives null here; any other result fails the test, so the tap must have found its
            // target.
            Assert.Null(phone.Do("tap Close connection"));
            Assert.True(phone.WaitFor("Open a data record"), phone.Show());
            return phone;
        }

        private static void OpenRecord(Phone.Phone phone, string name)
        {
            phone.Do("tap Open a data record");
            Assert.True(phone.WaitFor(name), phone.Show());
            phone.Do("tap " + name);
            Assert.True(phone.WaitFor("Send to device"), phone.Show());
        }

        [Fact]
        public void Save_proposes_the_serial_number_refuses_bad_names_and_writes_a_good_one()
        {
            var phone = TestPhone.Connect();

            phone.Do("tap Save");

            Assert.True(phone.WaitFor("Name the data record"), phone.Show());
            // The proposed name is the controller's serial number with the record ending.
            Assert.Contains("VSD2401000123.vsdplus", phone.Show());
            // Clearing the name flags it as invalid and disables OK.
            phone.Do("type - ");
            Assert.True(phone.WaitFor("Invalid file name"), phone.Show());
            Assert.Contains("[OK] (disabled)", phone.Show());
            // A valid name first, so the bad one that follows has a good name to return to.
            phone.Do("type - saved");
            // A name holding a character a file name may not hold goes back to the last good one.
            phone.Do("type - a/b");
            var screen = phone.Show();
            // The box still shows saved.vsdplus, and neither the error nor the disabled OK is
            // shown.
            Assert.Contains(": saved.vsdplus>", screen);
            Assert.DoesNotContain("Invalid file name", screen);
            Assert.DoesNotContain("[OK] (disabled)", screen);
            phone.Do("tap OK");
            Assert.True(phone.WaitFor("File saved"), phone.Show());
            Assert.True(File.Exists(Record("saved")));
        }

        [Fact]
        public void Open_lists_the_records_and_shows_the_one_tapped_at_home_in_file_mode()
        {
            var phone = SaveRecord("opened");

            OpenRecord(phone, "opened");

            var home = phone.Show();
            Assert.Contains("opened", home);
            Assert.Contains("6.00 bar", home);
            Assert.DoesNotContain("[Save]", home);
            // The twin is read through OnMain; a record opened from the list must set its data
            // source to File.
            Assert.Equal(DataSource.File, phone.OnMain(() => IoC.Get<IDriveControlTwin>().DataSource));
            phone.Do("tap menu");
            Assert.True(phone.WaitFor("Parameters"), phone.Show());
            // In file mode the menu leaves out these two pages.
            Assert.DoesNotContain("Commissioning", phone.Show());
            Assert.DoesNotContain("Manual control", phone.Show());
        }

        [Fact]
        public void Delete_asks_first_cancel_keeps_the_record_and_ok_deletes_file_and_row()
        {
            var phone = SaveRecord("deleted");
            phone.Do("tap Open a data record");
            Assert.True(phone.WaitFor("deleted"), phone.Show());

            // Taps the delete control in the row named deleted.
            phone.Do("tap deleteFile in deleted");
            Assert.True(phone.WaitFor("Delete this data record?"), phone.Show());
            phone.Do("tap Cancel");
            // Cancel only closes the question; the file must still be there afterwards.
            Assert.True(phone.WaitFor(() => !phone.Screen.Render().Contains("Delete this data record?")), phone.Show());
            Assert.True(File.Exists(Record("deleted")));
            phone.Do("tap deleteFile in deleted");
            Assert.True(phone.WaitFor("Delete this data record?"), phone.Show());
            phone.Do("tap Delete");

            // After Delete, both the list row and the file are gone.
            Assert.True(phone.WaitFor(() => !phone.Screen.Render().Contains("* deleted")), phone.Show());
            Assert.False(File.Exists(Record("deleted")));
        }

        [Fact]
        public void E_mail_writes_the_record_and_starts_the_mail_intent_in_device_and_file_mode()
        {
            var console = Console.Out;
            var printed = new StringWriter();
            // The writer is synchronized so that output from other threads does not interleave
            // inside a line.
            Console.SetOut(TextWriter.Synchronized(printed));
            try
            {
                var phone = TestPhone.Connect();
                phone.Do("tap Send by e-mail");
                Assert.True(phone.WaitFor("Name the data record"), phone.Show());
                phone.Do("type - mailed");
                phone.Do("tap OK");
                Assert.True(phone.WaitFor("E-mail sent"), phone.Show());
                phone.Do("tap menu");
                phone.Do("tap Close connection");
                Assert.True(phone.WaitFor("Open a data record"), phone.Show());
                OpenRecord(phone, "mailed");
                phone.Do("tap Send by e-mail");
                Assert.True(phone.WaitFor("Name the data record"), phone.Show());
                phone.Do("type - mailed-again");
                phone.Do("tap OK");
                Assert.True(phone.WaitFor("E-mail sent"), phone.Show());
            }
            finally
            {
                // Restored in finally so later tests print to the real console even if an
                // assertion fails.
                Console.SetOut(console);
            }

            // One intent is expected from device mode and one from file mode, both under request
            // code 1337.
            var intents = printed.ToString().Split('\n').Where(x => x.StartsWith("[Android] StartActivityForResult(request 1337)")).ToList();
            Assert.Equal(2, intents.Count);
            // Zip pairs the intents in the order they were printed with the names typed, so the
            // first must be mailed.
            foreach (var (intent, name) in intents.Zip(new[] { "mailed", "mailed-again" }))
            {
                Assert.Contains("act=android.intent.action.SEND typ=message/rfc822", intent);
                Assert.Contains("android.intent.extra.EMAIL=[support@pumpdrive.example]", intent);
                Assert.Contains($"android.intent.extra.SUBJECT={name}.vsdplus", intent);
                // The stream link is the provider authority followed by the record's full path, so
                // the mailed file is the one just written.
                Assert.Contains($"android.intent.extra.STREAM=content://com.evravan.forms.provider{Record(name)}", intent);
                Assert.True(File.Exists(Record(name)));
            }
        }

        [Fact]
        public void A_record_opened_from_another_app_is_shown_at_home_in_file_mode()
        {
            SaveRecord("shared");

            // Starting with a file path opens the record the way another app hands it over.
            var phone = TestPhone.Start(Record("shared"));

            Assert.True(phone.WaitFor("Send to device"), phone.Show());
            Assert.Contains("shared", phone.Show());
            Assert.True(phone.WaitFor("6.00 bar"), phone.Show());
        }

        [Fact]
        public void A_file_from_another_app_that_is_gone_shows_the_file_error_at_the_start()
        {
            // Crashes is a shared count, so the test compares it before and after rather than
            // against zero.
            var crashes = Phone.Phone.Crashes.Count;

            var phone = TestPhone.Start(Record("gone"));

            // A missing file gives the error and leaves the app on the connect page, and the count
            // shows no crash.
            Assert.True(phone.WaitFor("The file could not be opened."), phone.Show());
            Assert.Contains("Connect to a device", phone.Show());
            Assert.Equal(crashes, Phone.Phone.Crashes.Count);
        }

        [Fact]
        public void Send_to_device_writes_the_records_writable_parameters_then_reads_the_controller()
        {
            var phone = SaveRecord("sent");
            OpenRecord(phone, "sent");
            // The record's next service (parameter 152) is changed before it is sent.
            phone.Do("tap menu");
            phone.Do("tap Service");
            Assert.True(phone.WaitFor("3000 h"), phone.Show());
            phone.Do("tap 3000 h");
            Assert.True(phone.WaitFor("Range:"), phone.Show());
            phone.Do("type - 4000");
            phone.Do("tap OK");
            Assert.True(phone.WaitFor("4000 h"), phone.Show());
            phone.Do("tap menu");
            phone.Do("tap Home");
            Assert.True(phone.WaitFor("Send to device"), phone.Show());
            // Progress values are collected from the fake twin; each written parameter should
            // report one.
            var progress = new List<double>();
            var writable = phone.OnMain(() =>
            {
                var twin = (FakeDriveControlTwin)IoC.Get<IDriveControlTwin>();
                twin.SendDataProgress.Subscribe(progress.Add);
                // Parameters with PwlWr of 2 or less are the ones counted as writable.
                return twin.GetTwinData().Parameter.Count(p => p.PwlWr <= 2);
            });

            phone.Do("tap Send to device");
            Assert.True(phone.WaitFor("VSD+ 0001"), phone.Show());
            phone.Do("tap VSD+ 0001");

            // The longer wait covers writing all parameters and reading the controller back, which
            // ends with the Save button shown.
            Assert.True(phone.WaitFor("[Save]", 30), phone.Show());
            // One progress value per writable parameter, with the last one at 1.0 within three
            // decimals.
            Assert.Equal(writable, progress.Count);
            Assert.Equal(1.0, progress.Last(), 3);
            Assert.True(phone.WaitFor("1930 h"), phone.Show());
            // After the read-back, parameter 152 holds 4000, so the changed value reached the
            // controller.
            Assert.Equal(4000f, phone.OnMain(() => IoC.Get<IDriveControlTwin>().GetTwinData().Parameter.Single(p => p.Index == 152).ValueAct));
        }

        [Fact]
        public void Record_list_holds_files_with_the_record_ending_in_any_case_and_refuses_one_it_cannot_read()
        {
            // A three-byte file with the ending in capitals and a .txt file are placed among the
            // records.
            Directory.CreateDirectory(Records);
            var listed = Path.Combine(Records, "unreadable.VSDPLUS");
            var unlisted = Path.Combine(Records, "unlisted.txt");
            File.WriteAllBytes(listed, new byte[] { 1, 2, 3 });
            File.WriteAllBytes(unlisted, new byte[] { 1, 2, 3 });
            try
            {
                var phone = TestPhone.Start();
                Assert.True(phone.WaitFor("Demo mode"), phone.Show());
                phone.Do("tap Open a data record");
                // The list matches the ending in any case and leaves out the .txt file.
                Assert.True(phone.WaitFor("unreadable"), phone.Show());
                Assert.DoesNotContain("unlisted", phone.Show());

                phone.Do("tap unreadable");

                Assert.True(phone.WaitFor("The file could not be opened."), phone.Show());
                // A file that cannot be read shows the error and stays on the record list.
                Assert.Contains("Choose a data record", phone.Show());
            }
            finally
            {
                // Both files are deleted in finally because the folder is shared with the other
                // tests.
                File.Delete(listed);
                File.Delete(unlisted);
            }
        }

        [Fact]
        public void Record_name_from_the_serial_number_keeps_only_what_a_file_name_may_hold()
        {
            // Filename needs none of the four services, so all of them are passed as null.
            var files = new InveorFileService(null, null, null, null);

            // The letters and digits are kept and underscores stand where the separators were,
            // while the leading space and trailing NULs are dropped; null gives an empty name.
            Assert.Equal("VSD_24_01_", files.Filename(" VSD:24/01?. \0\0"));
            Assert.Equal("", files.Filename(null));
        }
    }
}
