/*
 * Runs whole user jobs against a simulated controller, driving the app through text commands on a
 * test phone and reading the screen as rendered text. ControllerLog takes over Console.Out for
 * each using block, so a test can check which parameter and table writes the controller printed.
 * Helpers open menu pages, wait for a row's value or an enabled button, and pick dropdown items;
 * each phone.Do must return null, and phone.Show() is the failure message so a failing assert
 * prints the screen. The two nested classes test the twin's polling and the control warning
 * service with DispatchProxy fakes and no phone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Evravan.Forms;
using Evravan.Forms.Exceptions;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Evravan.Forms.ViewModels;
using Evravan.Forms.ViewModels.Models;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Evravan.Tests
{
    /// <summary>
    /// The jobs a user does live over Bluetooth: the phone connects to the controller behind the
    /// TerminalIO stand-in, and what the controller receives is read from what it prints.
    /// </summary>
    public class LiveJobTests
    {
        /// <summary>What the controller prints ("[Controller] ...") while a test runs.</summary>
        private sealed class ControllerLog : TextWriter
        {
            /// <summary>
            /// The writer in place when the log was made; Dispose puts it back.
            /// </summary>
            private readonly TextWriter _console = Console.Out;
            /// <summary>
            /// Everything printed since construction. It is locked because the controller may write
            /// from other threads while a test reads, and StringBuilder does not synchronize
            /// itself.
            /// </summary>
            private readonly StringBuilder _text = new StringBuilder();

            /// <summary>
            /// From construction until Dispose, Console output from any thread lands in this log.
            /// </summary>
            public ControllerLog() => Console.SetOut(this);

            public override Encoding Encoding => Encoding.UTF8;

            /// <summary>
            /// TextWriter's other Write overloads end up here one character at a time, so each
            /// character is appended under the lock.
            /// </summary>
            public override void Write(char value)
            {
                lock (_text)
                {
                    _text.Append(value);
                }
            }

            /// <summary>
            /// Appends a whole string in one locked step, so it cannot interleave with another
            /// thread's text.
            /// </summary>
            public override void Write(string value)
            {
                lock (_text)
                {
                    _text.Append(value);
                }
            }

            public int Count(string line)
            {
                lock (_text)
                {
                    // Regex.Escape makes the brackets and dots literal. Because this is a
                    // substring count over all output so far, "table 108 = " counts every table
                    // 108 write whatever its value. Counts only grow during a test.
                    return Regex.Matches(_text.ToString(), Regex.Escape("[Controller] " + line)).Count;
                }
            }

            public bool Has(string line) => Count(line) > 0;

            protected override void Dispose(bool disposing)
            {
                // Restores Console.Out before the base dispose, so later tests print to the real
                // console again.
                Console.SetOut(_console);
                base.Dispose(disposing);
            }
        }

        private static void Open(Phone.Phone phone, string menuEntry, string shown)
        {
            // "Close connection" appears only once the menu is open, so the entry is tapped only
            // then.
            Assert.Null(phone.Do("tap menu"));
            Assert.True(phone.WaitFor("Close connection"), phone.Show());
            Assert.Null(phone.Do("tap " + menuEntry));
            // The target page may take longer to load, so this wait gets the longer limit of 15.
            Assert.True(phone.WaitFor(shown, 15), phone.Show());
        }

        /// <summary>The line shown after the one that is TITLE (a row's value).</summary>
        private static string ValueOf(string screen, string title)
        {
            // Drops NUL characters, then trims each line and strips leading "-", "*" and space
            // markers, so "- Status" and "* Running" become "Status" and "Running".
            var lines = screen.Replace("\0", "").Split('\n').Select(x => x.Trim().TrimStart('-', '*', ' ')).ToList();
            var at = lines.IndexOf(title);
            // IndexOf finds only the first row with that title; the result is null when the title
            // is missing or is the last line.
            return at >= 0 && at + 1 < lines.Count ? lines[at + 1].TrimStart('*', ' ') : null;
        }

        /// <summary>Waits until the row TITLE shows VALUE.</summary>
        private static bool Shows(Phone.Phone phone, string title, string value) =>
            phone.WaitFor(() => ValueOf(phone.Screen.Render(), title) == value);

        /// <summary>From the commissioning motor page through the T1 page to the operating modes.</summary>
        private static void NextToOperatingModes(Phone.Phone phone)
        {
            // "Next" must be rendered and enabled before the tap, or the tap would do nothing.
            Assert.True(Enabled(phone, "Next"), phone.Show());
            Assert.Null(phone.Do("tap Next"));
            // The T1 page sits between the motor page and the operating modes and needs its own
            // Next.
            Assert.True(phone.WaitFor("T1"), phone.Show());
            Assert.True(Enabled(phone, "Next"), phone.Show());
            Assert.Null(phone.Do("tap Next"));
            Assert.True(phone.WaitFor("Choose the operating mode"), phone.Show());
        }

        private static void Choose(Phone.Phone phone, string item)
        {
            // A dropdown takes a choice once its subscription, made on a thread of its own, is in place.
            Assert.Null(phone.Do("wait 1"));
            // After the wait, the item is tapped by its shown text.
            Assert.Null(phone.Do("tap " + item));
        }

        /// <summary>
        /// A button renders as "[Name]" and, when disabled, as "[Name] (disabled)". Both conditions
        /// are checked in one polled predicate, so the wait ends only when the button is there and
        /// enabled.
        /// </summary>
        private static bool Enabled(Phone.Phone phone, string button) =>
            phone.WaitFor(() => phone.Screen.Render().Contains($"[{button}]")
                                && !phone.Screen.Render().Contains($"[{button}] (disabled)"));

        [Fact]
        public void Home_stop_and_start_go_through_the_SpsInput1_handshake()
        {
            using (var log = new ControllerLog())
            {
                var phone = TestPhone.Connect();
                // Connecting leads to the home page, where the status row must first read Running.
                Assert.True(Shows(phone, "Status", "Running"), phone.Show());

                Assert.Null(phone.Do("tap Stop"));

                Assert.True(Shows(phone, "Status", "Off"), phone.Show());
                // Stop writes its own command value to table 169, then a zero. After the stop
                // there must be exactly one zero write.
                Assert.True(phone.WaitFor(() => log.Count("table 169 = 00-00-00-00") == 1), phone.Show());
                Assert.True(log.Has("table 169 = 02-00-00-00"));
                Assert.True(Enabled(phone, "Start"), phone.Show());

                Assert.Null(phone.Do("tap Start"));

                Assert.True(Shows(phone, "Status", "Running"), phone.Show());
                // Start adds the second zero write after its own value, so each button press
                // leaves one command and one reset.
                Assert.True(phone.WaitFor(() => log.Count("table 169 = 00-00-00-00") == 2), phone.Show());
                Assert.True(log.Has("table 169 = 01-00-00-00"));
                Assert.True(Enabled(phone, "Stop"), phone.Show());
            }
        }

        [Fact]
        public void Errors_of_a_controller_in_error_stop_are_confirmed_on_the_error_page()
        {
            // Set before connecting, so the controller comes up in error stop. The finally block
            // clears it, so later tests get a running controller even if this one fails.
            Environment.SetEnvironmentVariable("EVRAVAN_CONTROLLER_ERROR_STOP", "1");
            try
            {
                using (var log = new ControllerLog())
                {
                    var phone = TestPhone.Connect();
                    Assert.True(Shows(phone, "Status", "Error"), phone.Show());
                    // The status bar becomes tappable with the next machine state read.
                    Assert.True(phone.WaitFor(() => ((BaseConnectedStateViewModel)Phone.Screen.Page.BindingContext).StatusTappedCommand != null));

                    // Tapping the status bar, whose text is "Error", opens the error page.
                    Assert.Null(phone.Do("tap Error"));

                    Assert.True(phone.WaitFor("Error 33"), phone.Show());
                    Assert.Contains("Error 3", phone.Show());
                    Assert.True(Enabled(phone, "Confirm errors"), phone.Show());

                    Assert.Null(phone.Do("tap Confirm errors"));

                    Assert.True(phone.WaitFor("No errors"), phone.Show());
                    // Confirming writes 01 to table 133. The status then returns to Running, and
                    // the button turns disabled because no errors are left.
                    Assert.True(log.Has("table 133 = 01"));
                    Assert.True(Shows(phone, "Status", "Running"), phone.Show());
                    Assert.Contains("[Confirm errors] (disabled)", phone.Show());
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("EVRAVAN_CONTROLLER_ERROR_STOP", null);
            }
        }

        [Fact]
        public void Parameter_written_on_the_parameters_page_is_read_back_from_the_controller()
        {
            using (var log = new ControllerLog())
            {
                var phone = TestPhone.Connect();
                // "20 Hz" is the shown value of the minimum frequency row, the default of 20.
                Open(phone, "Parameters", "20 Hz");

                Assert.Null(phone.Do("tap 20 Hz"));
                // The input popup shows the parameter's range before accepting input.
                Assert.True(phone.WaitFor("Range: 0 to 120 Hz"), phone.Show());
                Assert.Null(phone.Do("type - 25"));
                Assert.Null(phone.Do("tap OK"));

                Assert.True(Shows(phone, "1.000 Min frequency", "25 Hz"), phone.Show());
                Assert.True(log.Has("parameter 0 (Min frequency) = 25 (default 20)"));
                // OnMain runs the read on the app's main thread and returns a task.
                // GetAwaiter().GetResult() blocks on it and rethrows the original exception rather
                // than an AggregateException. The value is read from the controller, independent
                // of the page.
                var readBack = phone.OnMain(() => IoC.Get<IDriveControlService>().GetParameter(0)).GetAwaiter().GetResult();
                Assert.Equal(25f, readBack.ValueAct);
            }
        }

        [Fact]
        public void Manual_control_sends_start_setpoint_and_stop_after_the_warning_is_accepted()
        {
            using (var log = new ControllerLog())
            {
                var phone = TestPhone.Connect();
                // Resets the control page's static state before the test, and again at its end, so
                // this test starts and leaves the page in the same state.
                phone.OnMain(ControlPageViewModel.Reset);
                Open(phone, "Manual control", "14: MMI/PC");
                Assert.Null(phone.Do("tap 14: MMI/PC"));
                // Choosing start/stop source 14 is written to parameter 7 at once.
                Assert.True(phone.WaitFor(() => log.Has("parameter 7 (Start/stop src.) = 14")), phone.Show());

                Assert.Null(phone.Do("tap (off)"));
                Assert.True(phone.WaitFor("I accept"), phone.Show());
                Assert.Contains("[OK] (disabled)", phone.Show());
                Assert.Null(phone.Do("tap (off)"));
                Assert.True(Enabled(phone, "OK"), phone.Show());
                Assert.Null(phone.Do("tap OK"));

                Assert.True(Enabled(phone, "Start"), phone.Show());
                // After acceptance the warning is gone and Start is usable.
                Assert.DoesNotContain("I accept", phone.Show());
                Assert.Null(phone.Do("tap Start"));
                // Start and stop write different values to table 186, this one for start and
                // 5E-04-00-00 for stop.
                Assert.True(phone.WaitFor(() => log.Has("table 186 = 5F-04-00-00")), phone.Show());

                Assert.Null(phone.Do("tap 3: MMI/PC"));
                // The setpoint source must be 3 before a setpoint can be sent.
                Assert.True(phone.WaitFor(() => log.Has("parameter 5 (Setpoint source) = 3")), phone.Show());
                Assert.Null(phone.Do("tap (off)"));
                Assert.Null(phone.Do("tap 0"));
                // Turning the setpoint switch on and tapping 0 sets the shown setpoint to 0 Hz.
                Assert.True(Shows(phone, "Setpoint", "0 Hz"), phone.Show());
                Assert.Null(phone.Do("tap 0 Hz"));
                Assert.True(phone.WaitFor("Range: -50 to 50 Hz"), phone.Show());
                Assert.Null(phone.Do("type - 25"));
                Assert.Null(phone.Do("tap OK"));

                // 25 Hz of at most 50 Hz is sent as 50 %.
                Assert.True(phone.WaitFor(() => log.Has("table 108 = 00-00-48-42")), phone.Show());

                // A send that fails while the link is briefly down does not end the sending.
                var device = phone.OnMain(() => IoC.Get<IDriveControlService>().Device);
                // Drops the link from the main thread. The wait lets sends fail while it is down,
                // and the count taken next is the baseline for that.
                phone.OnMain(device.Disconnect).GetAwaiter().GetResult();
                Assert.Null(phone.Do("wait 2"));
                var sent = log.Count("table 108 = ");
                // The reconnect must succeed, and then the count of table 108 writes must grow
                // past the baseline.
                Assert.True(phone.OnMain(device.TryReconnect).GetAwaiter().GetResult());
                Assert.True(phone.WaitFor(() => log.Count("table 108 = ") > sent), phone.Show());
                Assert.Null(phone.Do("tap Stop"));
                // The stop command still goes through after the reconnect.
                Assert.True(phone.WaitFor(() => log.Has("table 186 = 5E-04-00-00")), phone.Show());
                phone.OnMain(ControlPageViewModel.Reset);
            }
        }

        [Fact]
        public void Commissioning_wizard_writes_its_parameters_through_to_finish()
        {
            using (var log = new ControllerLog())
            {
                var phone = TestPhone.Connect();
                // The commissioning page opens on the motor voltage row, which shows 400 V.
                Open(phone, "Commissioning", "400 V");
                Assert.Null(phone.Do("tap 400 V"));
                Assert.True(phone.WaitFor("Range: 0 to 480 V"), phone.Show());
                Assert.Null(phone.Do("type - 380"));
                Assert.Null(phone.Do("tap OK"));
                // The voltage typed in the popup is written straight to parameter 324.
                Assert.True(phone.WaitFor(() => log.Has("parameter 324 (Motor voltage) = 380")), phone.Show());

                NextToOperatingModes(phone);
                Assert.Null(phone.Do("tap Fixed frequency mode"));
                Assert.Null(phone.Do("tap Next"));
                Assert.True(phone.WaitFor("Number of fixed frequencies"), phone.Show());
                // Leaving the operating modes with fixed frequency mode writes parameter 8 = 2 by
                // the time the next page shows.
                Assert.True(phone.WaitFor(() => log.Has("parameter 8 (Enable method) = 2")), phone.Show());
                Choose(phone, "3 fixed frequencies");
                // Picking 3 fixed frequencies writes 1 to parameter 55, not 3.
                Assert.True(phone.WaitFor(() => log.Has("parameter 55 (Fixed freq. mode) = 1")), phone.Show());
                Assert.Null(phone.Do("tap Next"));
                Assert.True(phone.WaitFor("Direction reversal"), phone.Show());
                Choose(phone, "Start/stop only");
                // Choosing "Start/stop only" writes start/stop source 11 to parameter 7.
                Assert.True(phone.WaitFor(() => log.Has("parameter 7 (Start/stop src.) = 11")), phone.Show());

                Assert.Null(phone.Do("tap Finish"));

                // Finish leaves the wizard for a page showing "Next service".
                Assert.True(phone.WaitFor("Next service"), phone.Show());
            }
        }

        [Fact]
        public void Commissioning_frequency_setting_writes_the_direction_a_start_stop_choice_resets_once()
        {
            using (var log = new ControllerLog())
            {
                var phone = TestPhone.Connect();
                Open(phone, "Commissioning", "400 V");
                NextToOperatingModes(phone);
                Assert.Null(phone.Do("tap Frequency setting mode"));
                Assert.Null(phone.Do("tap Next"));
                Assert.True(phone.WaitFor("( MMC direction of rotation )"), phone.Show());
                Choose(phone, "MMC direction of rotation");
                // Choosing MMC direction of rotation writes direction 3 to parameter 41.
                Assert.True(phone.WaitFor(() => log.Has("parameter 41 (Direction) = 3")), phone.Show());

                // Start/stop source 8, the second "Undefined", also writes direction 0.
                phone.OnMain(() =>
                {
                    // The item is set on the view model by index on the main thread, because two
                    // items share the text "Undefined" and a tap by text cannot tell them apart.
                    var startStop = ((CommissioningFrequenzstellbetriebPageViewModel)Phone.Screen.Page.BindingContext).DropStartStopQuelle;
                    startStop.SelectedItem = startStop.Items.Single(x => x.Index == 8);
                });

                // Choosing source 8 writes direction 0 alongside start/stop source 8.
                Assert.True(phone.WaitFor(() => log.Has("parameter 41 (Direction) = 0")), phone.Show());
                Assert.True(log.Has("parameter 7 (Start/stop src.) = 8"));
                Assert.True(phone.WaitFor(": Rotation right (CW)"), phone.Show());
                Assert.Null(phone.Do("wait 1"));
                // After the display settles on rotation right and a further wait, direction 0 must
                // still have been written exactly once, not again on each change that follows.
                Assert.Equal(1, log.Count("parameter 41 (Direction) = 0"));
            }
        }

        [Fact]
        public void Motor_identification_runs_through_self_commissioning_back_to_commissioning()
        {
            using (var log = new ControllerLog())
            {
                var phone = TestPhone.Connect();
                var states = new List<MachineState>();
                // The machine state stream is subscribed on the main thread, and each state is
                // added under a lock since values can arrive on other threads. The using block
                // ends the subscription before the list is checked.
                using (phone.OnMain(() => IoC.Get<IDriveControlTwin>().MachineStateObservable.Subscribe(x => { lock (states) states.Add(x); })))
                {
                    // Waits until the commissioning page shows the motor identification button.
                    Open(phone, "Commissioning", "[Start motor identification]");
                    Assert.True(Enabled(phone, "Start motor identification"), phone.Show());
                    Assert.Null(phone.Do("tap Start motor identification"));
                    Assert.True(phone.WaitFor("This step starts the motor identification."), phone.Show());
                    Assert.Null(phone.Do("tap Next"));
                    Assert.True(phone.WaitFor("The drive is ready."), phone.Show());
                    Assert.True(Enabled(phone, "Start"), phone.Show());
                    Assert.Null(phone.Do("tap Start"));
                    // The motor current flows, so the app asks first; its Start is the popup's.
                    Assert.True(phone.WaitFor("Start the motor identification anyway?"), phone.Show());
                    Assert.Null(phone.Do("tap Start"));

                    Assert.True(phone.WaitFor("Motor identification is running"), phone.Show());
                    // A running identification writes AA to table 121; the button then comes back
                    // within the longer wait of 30.
                    Assert.True(phone.WaitFor(() => log.Has("table 121 = AA")), phone.Show());
                    Assert.True(phone.WaitFor("[Start motor identification]", 30), phone.Show());
                }
                lock (states)
                {
                    var selfCom = states.IndexOf(MachineState.self_comissioning);
                    // The list must contain self_comissioning with betrieb at or after it; on
                    // failure, the message lists all states seen.
                    Assert.True(selfCom >= 0 && states.Skip(selfCom).Contains(MachineState.betrieb), string.Join(",", states));
                }
            }
        }

        [Fact]
        public void Actual_values_and_errors_follow_the_controller_while_shown()
        {
            // This test has no ControllerLog, because it checks only what the screen shows.
            var phone = TestPhone.Connect();
            Open(phone, "Actual values", "Process data");
            Assert.Null(phone.Do("tap Process data"));
            Assert.True(Shows(phone, "PLC output 1", "18"), phone.Show());

            // The drive is stopped from elsewhere: SpsOutput1 now says stopped (bit 3) and off (bit 5).
            phone.OnMain(() => IoC.Get<IDriveControlTwin>().SetSpsInput1(2)).GetAwaiter().GetResult();

            // After the stop, PLC output 1 changes from 18 to 40.
            Assert.True(Shows(phone, "PLC output 1", "40"), phone.Show());

            Open(phone, "Errors", "History");
            Assert.True(Shows(phone, "Status", "Off"), phone.Show());
            // The error page's status follows the stopped drive, and its list is empty.
            Assert.Contains("No errors", phone.Show());

            // Setting 1 restarts the drive, so the controller is left running for later tests.
            phone.OnMain(() => IoC.Get<IDriveControlTwin>().SetSpsInput1(1)).GetAwaiter().GetResult();

            Assert.True(Shows(phone, "Status", "Running"), phone.Show());
        }

        /// <summary>
        /// The twin's polls over a drive whose first machine-state read fails with a device error
        /// and whose mains time counts on between reads; the interval ticks are the test's.
        /// </summary>
        public class TwinPolls
        {
            /// <summary>
            /// A fake device service. Every method reached must return Task&lt;T&gt;, because T is
            /// read from the return type's only generic argument. A value type T gets its default
            /// value and a reference type gets null, except in three cases.
            /// </summary>
            public class Drive : DispatchProxy
            {
                /// <summary>
                /// Per proxy instance, since each DispatchProxy.Create makes a new one.
                /// </summary>
                private int _machineStateReads, _operatingDataReads;

                protected override object Invoke(MethodInfo targetMethod, object[] args)
                {
                    var type = targetMethod.ReturnType.GetGenericArguments()[0];
                    object value = type.IsValueType ? Activator.CreateInstance(type) : null;
                    if (targetMethod.Name == "GetHmiParameter")
                        value = new Parameter { UsrName = "VSD+" };
                    else if (targetMethod.Name == "GetMachineState" && _machineStateReads++ == 0)
                        return Task.FromException<MachineState>(new SpfErrorException(0x01));
                    else if (targetMethod.Name == "GetDeviceInfosOperatingData")
                        value = new OperatingData { netz_betriebs_zeit = 1000u * (uint)++_operatingDataReads };
                    // T is known only at run time, so Task.FromResult<T> is built and called
                    // through reflection.
                    return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(type).Invoke(null, new[] { value });
                }
            }

            private class Ticks : IIntervalService
            {
                /// <summary>
                /// Every Interval call returns this one subject and ignores the TimeSpan, so all
                /// polls tick together whenever the test calls OnNext.
                /// </summary>
                public readonly Subject<long> Subject = new Subject<long>();
                public IObservable<long> Interval(TimeSpan timeSpan) => Subject;
            }

            [Fact]
            public void A_failed_read_leaves_the_polls_running_and_mains_time_follows_the_latest_read()
            {
                TestPhone.Start(); // the app's schedulers and constants
                var ticks = new Ticks();
                // A real twin over the fake drive and the test's ticks; the constants come from
                // the container that TestPhone.Start set up.
                var twin = new DriveControlTwin(NullLogger.Instance, DispatchProxy.Create<IDriveControlService, Drive>(), ticks, IoC.Get<IConstants>());
                // The initial full read, in which the first machine state read fails.
                twin.ReadAllData().Wait();

                // Despite the failed first read, the twin must publish betrieb. Timeout turns a
                // hang into a TimeoutException after 5 seconds.
                Assert.Equal(MachineState.betrieb, twin.MachineStateObservable.FirstAsync().Timeout(TimeSpan.FromSeconds(5)).Wait());
                var mains = new List<long>();
                using (twin.ZeitAmNetz.Subscribe(mains.Add))
                {
                    ticks.Subject.OnNext(0);
                    // Waits for the operating data read triggered by tick 0 before the next tick
                    // is sent.
                    twin.OperatingData.Wait();
                    ticks.Subject.OnNext(1);
                }
                // 2000 is the mains time of the fake's second operating data read; the assert
                // allows the last published value up to 2 more.
                Assert.InRange(mains.Last(), 2000, 2002);
            }
        }

        /// <summary>
        /// The control warning before manual control: the popup and the twin's device are the
        /// caller's.
        /// </summary>
        public class ControlWarning
        {
            private class WarningPopup : IPopupService
            {
                /// <summary>
                /// Answers are handed out in queue order. Dequeue throws if the service asks more
                /// often than answers were queued, which fails the test.
                /// </summary>
                public readonly Queue<PopupResult<bool>> Answers = new Queue<PopupResult<bool>>();
                public int Asked;

                public Task<PopupResult<bool>> ShowControlWarning()
                {
                    Asked++;
                    return Task.FromResult(Answers.Dequeue());
                }

                public Task<PopupResult<float>> ShowInput(BasePopupParameterViewModel popupParameterViewModel) => throw new NotSupportedException();
                public Task<PopupResult<bool>> ShowSelfComissioning() => throw new NotSupportedException();
                public Task<PopupResult<string>> ShowFileNameInput(string filename, string fileending) => throw new NotSupportedException();
                public Task<PopupResult<bool>> ShowDeleteFileWarning() => throw new NotSupportedException();
                public Task<PopupResult<bool>> ShowPassword(string password) => throw new NotSupportedException();
            }

            /// <summary>A twin whose device has the address in Address; nothing else is read.</summary>
            public class Twin : DispatchProxy
            {
                /// <summary>
                /// Static because DispatchProxy creates the proxies itself, with no access to the
                /// test object. Tests change it to switch devices, and the constructor resets it so
                /// each test starts on the first address.
                /// </summary>
                public static string Address = "00:00:00:00:00:01";

                /// <summary>
                /// Each read of Device makes a new proxy, and that proxy reads the current static
                /// Address, so an address change takes effect at once.
                /// </summary>
                protected override object Invoke(MethodInfo targetMethod, object[] args) =>
                    targetMethod.Name == "get_Device" ? DispatchProxy.Create<IBluetoothDevice, Device>() : throw new NotSupportedException(targetMethod.Name);
            }

            public class Device : DispatchProxy
            {
                protected override object Invoke(MethodInfo targetMethod, object[] args) =>
                    targetMethod.Name == "get_Address" ? Twin.Address : throw new NotSupportedException(targetMethod.Name);
            }

            private readonly WarningPopup _popup = new WarningPopup();
            private readonly ControlWarningService _service;

            public ControlWarning()
            {
                Twin.Address = "00:00:00:00:00:01";
                // The service gets the proxy twin and the queued popup.
                _service = new ControlWarningService(DispatchProxy.Create<IDriveControlTwin, Twin>(), _popup);
            }

            /// <summary>
            /// Accept once and the second check asks no more (1 prompt). Reset forgets the
            /// acceptance (2 prompts). A new address counts as a new device (3 prompts).
            /// </summary>
            [Fact]
            public async Task Accepted_warning_is_not_asked_again_for_the_same_device_until_reset()
            {
                _popup.Answers.Enqueue(new PopupResult<bool> { Result = true });
                Assert.True(await _service.CheckWarning());
                Assert.True(await _service.CheckWarning());
                Assert.Equal(1, _popup.Asked);

                _service.Reset();
                _popup.Answers.Enqueue(new PopupResult<bool> { Result = true });
                Assert.True(await _service.CheckWarning());
                Twin.Address = "00:00:00:00:00:02";
                _popup.Answers.Enqueue(new PopupResult<bool> { Result = true });
                Assert.True(await _service.CheckWarning());
                Assert.Equal(3, _popup.Asked);
            }

            /// <summary>
            /// A canceled warning returns false and is not remembered, so the next check shows the
            /// popup again and the accepted answer returns true.
            /// </summary>
            [Fact]
            public async Task Canceled_warning_refuses_and_is_asked_again()
            {
                _popup.Answers.Enqueue(new PopupResult<bool> { Canceled = true });
                _popup.Answers.Enqueue(new PopupResult<bool> { Result = true });

                Assert.False(await _service.CheckWarning());
                Assert.True(await _service.CheckWarning());
                Assert.Equal(2, _popup.Asked);
            }
        }
    }
}
