/*
 * Demo mode tests. The first group starts the app, taps Demo mode and checks what the pages show
 * from the demo data; the second group tests the calculations and rules behind those pages.
 * StartDemo waits for the home page to fill, and Open reaches a page through the menu and waits
 * for its title line. Change replaces the fake twin's data on the main thread so pages recompute,
 * which lets a test set up latched errors, controller types or output bits. Calculator and the
 * machine state service are also tested directly, without the phone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Evravan.Forms;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.Services.FakeServices;
using Evravan.Forms.Utils;
using Evravan.Forms.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace Evravan.Tests
{
    /// <summary>
    /// Demo mode from the phone: the app reads Demo/dump.INVEOR (saved from the controller
    /// stand-in) and shows what it computes from it; then the rules those pages rest on.
    /// </summary>
    public class DemoTests
    {
        private static Phone.Phone StartDemo()
        {
            var phone = TestPhone.Start();
            Assert.True(phone.WaitFor("Demo mode"), phone.Show());
            phone.Do("tap Demo mode");
            // The longer wait covers reading the demo record; Next service appears once the home
            // page has its values.
            Assert.True(phone.WaitFor("Next service", 30), phone.Show());
            return phone;
        }

        private static void Open(Phone.Phone phone, string entry)
        {
            // The menu is opened only if it is not already showing, so a second tap does not close
            // it.
            if (!phone.Show().Contains("Close connection"))
            {
                phone.Do("tap menu");
            }
            Assert.True(phone.WaitFor("Close connection"), phone.Show());
            Assert.Null(phone.Do("tap " + entry));
            // Each page shows its title as == name ==, which marks that the page has opened.
            Assert.True(phone.WaitFor($"== {entry} =="), phone.Show());
        }

        /// <summary>Gives the demo twin other data, as the record it loaded would.</summary>
        private static void Change(Phone.Phone phone, Action<TwinData> change) => phone.OnMain(() =>
        {
            // Only the fake twin has SetTwinData, so the registered twin is cast to it.
            var twin = (FakeDriveControlTwin)IoC.Get<IDriveControlTwin>();
            var data = twin.GetTwinData();
            change(data);
            // Setting the data again under the same device name keeps the name that Home shows.
            twin.SetTwinData(data, "Demo device");
        });

        [Fact]
        public void Demo_shows_at_home_the_values_computed_from_the_demo_data()
        {
            var phone = StartDemo();

            // 6 V in 0..100 % onto 0..10 bar; 4 V onto 0..16 bar; 2150 W; 7452000 s; 3000 h - 2070 h.
            var values = new[] { "== Home ==", "Demo device", "6.00 bar", "1210 rpm", "2.15 kW", "6.40 bar", "2070 h", "930 h", "Start/stop\n  * 1".Replace("\n", Environment.NewLine), "Running" };
            // Each row shows its value once the stream it comes from has given one.
            Assert.True(phone.WaitFor(() => values.All(phone.Screen.Render().Contains)), phone.Show());
        }

        [Fact]
        public void Menu_offers_the_entries_for_the_demo_data_and_each_opens_its_page()
        {
            var phone = StartDemo();
            phone.Do("tap menu");
            Assert.True(phone.WaitFor("Close connection"), phone.Show());
            var show = phone.Show();
            // The menu text starts at the first "[lang_", so words higher up the page do not
            // count.
            var menu = show.Substring(show.IndexOf("[lang_", StringComparison.Ordinal));
            var entries = new[] { "Home", "Units", "Commissioning", "Parameters", "Actual values", "Service", "Manual control", "Errors", "Device info", "Expert mode", "Close connection", "Imprint", "Data privacy" };
            // Sorting by position in the menu must give the list back unchanged; a missing entry
            // has position -1, sorts first and fails the check.
            Assert.Equal(entries, entries.OrderBy(x => menu.IndexOf(x, StringComparison.Ordinal)));

            // Close connection is left out here because it leaves demo mode; Expert mode is also
            // skipped.
            foreach (var page in entries.Except(new[] { "Expert mode", "Close connection" }).Reverse())
            {
                Open(phone, page);
            }
        }

        [Fact]
        public void Actual_values_show_both_tabs_with_the_rows_of_the_standard_controller()
        {
            var phone = StartDemo();
            Open(phone, "Actual values");

            // 8.40 V marks that the inputs tab has filled.
            Assert.True(phone.WaitFor("8.40 V"), phone.Show());
            var inputs = phone.Show();
            Assert.Contains("Digital input 4", inputs);
            // The standard controller shows four digital inputs and no STO rows.
            Assert.DoesNotContain("Digital input 5", inputs);
            Assert.DoesNotContain("STO 1", inputs);
            Assert.Contains("6.00 V", inputs);
            Assert.Contains("Relay 2", inputs);

            // The second tab holds the process data.
            phone.Do("tap Process data");
            Assert.True(phone.WaitFor("565 V"), phone.Show());
            var process = phone.Show();
            Assert.Contains("565 V", process);
            Assert.Contains("2150 W", process);
            Assert.Contains("045Eh", process);
            Assert.Contains("PLC output 1" + Environment.NewLine + "  * 18", process);
        }

        [Fact]
        public void Device_info_shows_the_EOL_data_versions_and_operating_data()
        {
            var phone = StartDemo();
            Open(phone, "Device info");

            Assert.True(phone.WaitFor("15.87 MWh"), phone.Show());
            var info = phone.Show();
            // Serial number, versions and operating times from the demo data.
            foreach (var value in new[] { "VSD2401000123", "MP", "03.89", "02.15", "00.02", "30 1245 07", "2700:00:00", "2070:00:00", "412" })
            {
                Assert.Contains(value, info);
            }
        }

        [Fact]
        public void Errors_list_the_history_newest_first_and_an_entry_opens_its_values()
        {
            var phone = StartDemo();
            Open(phone, "Errors");
            Assert.True(phone.WaitFor("No errors"), phone.Show());
            Assert.Contains("[Confirm errors] (disabled)", phone.Show());

            phone.Do("tap History");
            Assert.True(phone.WaitFor("Error 27"), phone.Show());
            var history = phone.Show();
            // History is newest first: Error 12 before Error 3, and Error 3 before Error 27.
            Assert.True(history.IndexOf("Error 12", StringComparison.Ordinal) < history.IndexOf("Error 3", StringComparison.Ordinal), history);
            Assert.True(history.IndexOf("Error 3", StringComparison.Ordinal) < history.IndexOf("Error 27", StringComparison.Ordinal), history);

            phone.Do("tap Error 3");
            // The detail page title joins the error number and its text.
            Assert.True(phone.WaitFor("3: Error 3"), phone.Show());
            var detail = phone.Show();
            foreach (var value in new[] { "50.0 Hz", "400 V", "310 V", "5.2 A", "612.0 V", "200.0 W" })
            {
                Assert.Contains(value, detail);
            }
        }

        [Fact]
        public void Close_connection_returns_to_the_start_page()
        {
            var phone = StartDemo();
            phone.Do("tap menu");
            Assert.True(phone.WaitFor("Close connection"), phone.Show());

            phone.Do("tap Close connection");

            Assert.True(phone.WaitFor("== Start =="), phone.Show());
            Assert.Contains("Demo mode", phone.Show());
        }

        /// <summary>
        /// Exposes the base class's process value methods with a fixed parameter table, so no phone
        /// or twin is needed.
        /// </summary>
        private class Calculator : ObriTiaProcessValueCalculatorService
        {
            public Calculator() : base(new KeyTexts())
            {
            }

            /// <summary>
            /// Only an_in_1 is set, so Pv1 reads input 1 alone; Pv2 sets only an_in_2.
            /// </summary>
            public string Pv1(float ain, Paraset paraset = Paraset.ActValue) => GetProcessValue1String(new InfoAnalogInOut { an_in_1 = ain }, Parameters, paraset);
            public string Pv2(float ain) => GetProcessValue2String(new InfoAnalogInOut { an_in_2 = ain }, Parameters, Paraset.ActValue);

            // Dead band 20, full scale at 100; physical 10..210. Set 2 (PV2): 0..100 onto 0..16.
            private static readonly IDictionary<int, Parameter> Parameters = new Dictionary<int, Parameter>
            {
                [26] = new Parameter { ValueAct = 20, ValueDef = 0 },
                [27] = new Parameter { ValueAct = 100, ValueDef = 100 },
                [104] = new Parameter { ValueAct = 10, ValueDef = 0 },
                [105] = new Parameter { ValueAct = 210, ValueDef = 10 },
                [103] = new Parameter { ValueAct = 1, ValueDef = 0 },
                [35] = new Parameter { ValueAct = 0 },
                [36] = new Parameter { ValueAct = 100 },
                [107] = new Parameter { ValueAct = 0 },
                [108] = new Parameter { ValueAct = 16 },
                [106] = new Parameter { ValueAct = 2 },
            };
        }

        [Fact]
        public void Process_value_scales_the_analog_input_past_the_dead_band_onto_the_physical_range()
        {
            var calculator = new Calculator();

            // 5 V gives 50: (50 - 20) / 80 = 37.5 %, 37.5 % of 200 plus the minimum 10.
            Assert.Equal("85.00 pvalue_103_1", calculator.Pv1(5));
            // A negative input gives the same value with a minus sign: -5 V gives -85.
            Assert.Equal("-85.00 pvalue_103_1", calculator.Pv1(-5));
            // 1.5 V gives 15, inside the dead band of 20, so the result is the minimum of 10.
            Assert.Equal("10.00 pvalue_103_1", calculator.Pv1(1.5f));
            // 12 V gives 120, past the full scale of 100, so it stops at the maximum of 210; -12 V
            // gives -210.
            Assert.Equal("210.00 pvalue_103_1", calculator.Pv1(12));
            Assert.Equal("-210.00 pvalue_103_1", calculator.Pv1(-12));
            // Another parameter set reads the default values: 0..100 % onto 0..10, unit 0.
            Assert.Equal("5.00 pvalue_103_0", calculator.Pv1(5, Paraset.DefValue));
            // 4 V gives 40 % of 0..16, which is 6.40, with unit 2 from parameter 106.
            Assert.Equal("6.40 pvalue_106_2", calculator.Pv2(4));
        }

        [Fact]
        public void Process_value_2_is_not_available_while_SpsOutput1_bit_9_is_set()
        {
            var phone = StartDemo();
            // Fetches the observable on the main thread and blocks for its first value, failing
            // after ten seconds.
            string Pv2() => phone.OnMain(() => IoC.Get<IProcessValueCalculatorService>().GetProcessValue2)
                .Timeout(TimeSpan.FromSeconds(10)).FirstAsync().Wait();

            Assert.Equal("6.40 bar", Pv2());

            // Setting the bit through the fake twin turns process value 2 to n/a.
            Change(phone, data => data.SpsOutput1 |= 1 << 9);

            Assert.Equal("n/a", Pv2());
        }

        [Fact]
        public void Machine_state_takes_running_operating_ready_off_from_SpsOutput1_in_that_order_but_not_in_an_error()
        {
            // GetTextAndColor takes the controller state and the SpsOutput1 bits and returns the
            // state to show with its text key.
            var service = new ObriTiaMachineStateService(new KeyTexts());
            (MachineState, string) Show(MachineState state, uint bits)
            {
                var info = service.GetTextAndColor(state, bits);
                return (info.State, info.Text);
            }

            // In betrieb, 0b110011 is running; clearing 0b10000 gives operating, also clearing
            // 0b10 gives ready, and 0 gives init.
            Assert.Equal((MachineState.running, "Statusbar_Status_Running"), Show(MachineState.betrieb, 0b110011));
            Assert.Equal((MachineState.betrieb, "Statusbar_Status_Operating"), Show(MachineState.betrieb, 0b100011));
            Assert.Equal((MachineState.betriebsbereit, "Statusbar_Status_Ready"), Show(MachineState.betrieb, 0b100001));
            // From ready, 0b100000 alone gives off.
            Assert.Equal((MachineState.off, "Statusbar_Status_Off"), Show(MachineState.betriebsbereit, 0b100000));
            Assert.Equal((MachineState.versionsinfo_verteilen, "Statusbar_Status_Init"), Show(MachineState.betrieb, 0));
            // An error stop stays an error whatever the bits say.
            Assert.Equal((MachineState.fehlerstopp, "Statusbar_Status_Error"), Show(MachineState.fehlerstopp, 0b110011));
            // Self-commissioning stays as it is with 0b100011 but turns to running with 0b10000
            // alone.
            Assert.Equal((MachineState.self_comissioning, "Statusbar_Status_SelfCom"), Show(MachineState.self_comissioning, 0b100011));
            Assert.Equal((MachineState.running, "Statusbar_Status_Running"), Show(MachineState.self_comissioning, 0b10000));
        }

        [Fact]
        public void Actual_values_rows_follow_the_controller_type()
        {
            var phone = StartDemo();
            (string left, int right) Rows(ApplType type)
            {
                Change(phone, data => data.ApplType = type);
                return phone.OnMain(() =>
                {
                    var page = IoC.Get<ActValuesPageViewModel>();
                    page.StartAsync(null);
                    var rows = (string.Join(", ", page.LeftValues.Select(x => x.Title)), page.RightValues.Count);
                    page.Destroy();
                    return rows;
                });
            }

            // The safety controller adds STO, potentiometer and second inputs: 16 left rows and 27
            // right rows.
            Assert.Equal(("Enable, Digital input 1, Digital input 2, Digital input 3, Digital input 4, STO 1, STO 2, Potentiometer, " +
                          "Analog input 1, Analog input 2, Process value 1, Process value 2, Digital output 1, Digital output 2, Virtual output 1, Analog output 1", 27),
                Rows(ApplType.SICHERHEIT));
            // ILT_MM20 has 8 left rows and 19 right rows.
            Assert.Equal(("Enable, Digital input 1, Digital input 2, Digital input 3, Analog input 1, Process value 1, Digital output 1, Virtual output 1", 19),
                Rows(ApplType.ILT_MM20));
            // A type without a description of its own is laid out as the standard controller.
            Assert.Equal(Rows(ApplType.STANDARD), Rows(ApplType.ILT_MM40));
        }

        [Fact]
        public void Errors_are_listed_and_can_be_confirmed_when_the_history_is_empty()
        {
            var phone = StartDemo();
            // One latched error and an empty history.
            Change(phone, data =>
            {
                data.LatchErrors = ErrorList.GetErrors(ErrorType.Appl, 0x4).ToList();
                data.ErrorInfo = new List<ErrorInfo>();
            });

            Open(phone, "Errors");

            Assert.True(phone.WaitFor("Error 3"), phone.Show());
            // Confirm is enabled when the latched error is listed, even though the history is
            // empty.
            Assert.True(phone.WaitFor("[Confirm errors]" + Environment.NewLine), phone.Show());
        }

        [Fact]
        public void Errors_can_be_confirmed_only_when_latched_errors_are_listed_and_none_is_still_active()
        {
            var phone = StartDemo();
            var error3 = ErrorList.GetErrors(ErrorType.Appl, 0x4).ToList();
            Change(phone, data => data.LatchErrors = error3);

            Open(phone, "Home");
            // The home page's unlabelled button becomes enabled once the latched error is set.
            Assert.True(phone.WaitFor(() => !phone.Screen.Render().Contains("[] (disabled)")), phone.Show());
            Open(phone, "Errors");
            Assert.True(phone.WaitFor("Error 3"), phone.Show());
            Assert.Contains("[Confirm errors]" + Environment.NewLine, phone.Show());
            // After the tap, the button is still enabled while the error stays latched.
            Assert.Null(phone.Do("tap Confirm errors"));
            Assert.True(phone.WaitFor("[Confirm errors]" + Environment.NewLine), phone.Show());

            // The same error is now active as well, so Confirm and the home button turn disabled.
            Change(phone, data => data.CurrentErrors = error3);

            Open(phone, "Errors");
            Assert.True(phone.WaitFor("[Confirm errors] (disabled)"), phone.Show());
            Open(phone, "Home");
            Assert.True(phone.WaitFor("[] (disabled)"), phone.Show());
        }
    }
}
