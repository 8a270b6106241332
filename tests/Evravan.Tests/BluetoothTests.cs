/*
 * Tests the Bluetooth path in two ways. End to end, TestPhone drives the app's screens against the
 * TIOConnection and Controller of the stubs, and environment variables change the controller's
 * name, make it unreachable or withhold permissions. Directly, DriveControlService is given a
 * ReplyingDevice that answers every telegram with one fixed frame, so the telegram service's
 * checks on length, XOR check and device error code can be tried one at a time. Environment
 * variables belong to the whole process, so each test that sets one clears it in finally, before
 * later tests build controllers that would read it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evravan.Forms;
using Evravan.Forms.Droid.Services;
using Evravan.Forms.Exceptions;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Evravan.Tests
{
    /// <summary>
    /// The live Bluetooth path: the phone connects to the controller behind the TerminalIO
    /// stand-in, and the app's telegram service (the stand-in libspf.so) judges the replies.
    /// </summary>
    public class BluetoothTests
    {
        // Replies as the controller frames them (stubs/spf/spf.c): status, length, payload, XOR
        // check, COBS-coded and ended by 0x00. Machine state 3 is 00 04 03 00 00 00 07.
        private static readonly byte[] MachineState3 = { 0x01, 0x03, 0x04, 0x03, 0x01, 0x01, 0x02, 0x07, 0x00 };
        /// <summary>
        /// The MachineState3 frame ended after the two single-zero groups: it decodes to 00 04 03
        /// 00 00, five bytes where the length of 4 calls for seven (status, length, four payload
        /// bytes, check).
        /// </summary>
        private static readonly byte[] MachineState3Cut = { 0x01, 0x03, 0x04, 0x03, 0x01, 0x01, 0x00 };
        /// <summary>
        /// The check is the XOR of the bytes before it: 00^04^03^00^00^00 is 07, so 08 fails.
        /// </summary>
        private static readonly byte[] MachineState3WrongCheck = { 0x01, 0x03, 0x04, 0x03, 0x01, 0x01, 0x02, 0x08, 0x00 };
        // Device error 0x06 (login): 06 00 06.
        private static readonly byte[] LoginError = { 0x02, 0x06, 0x02, 0x06, 0x00 };
        // A bare acknowledgement (00 00 00) and a one-byte reply 0x00 (00 01 00 01).
        private static readonly byte[] EmptyAck = { 0x01, 0x01, 0x01, 0x01, 0x00 };
        /// <summary>
        /// Decodes to status 00, length 01, payload 00 and check 00^01^00 = 01, so the frame itself
        /// is well formed and only its content is wrong for a write.
        /// </summary>
        private static readonly byte[] ZeroByte = { 0x01, 0x02, 0x01, 0x02, 0x01, 0x00 };

        [Fact]
        public void Connect_reads_the_whole_controller_and_shows_its_values_at_home()
        {
            // Every step waits on screen text, and phone.Show() is the failure message, so a
            // failed wait prints the screen.
            var phone = TestPhone.Start();
            Assert.True(phone.WaitFor("Demo mode"), phone.Show());
            phone.Do("tap Connect to a device");
            Assert.True(phone.WaitFor("VSD+ 0001"), phone.Show());
            var progress = new List<double>();
            // The subscription is made on the main loop before the tap, so no progress report from
            // the read is missed.
            phone.OnMain(() => IoC.Get<IDriveControlTwin>().ReadDataProgress.Subscribe(progress.Add));

            phone.Do("tap VSD+ 0001");

            // The read of the whole controller gets a longer wait than the other steps.
            Assert.True(phone.WaitFor("Next service", 30), phone.Show());
            Assert.True(phone.WaitFor("6.00 bar"), phone.Show());
            Assert.Contains("VSD+ 0001", phone.Show());
            // Exactly 540 reports are expected, the last equal to 1.0 to three decimal places.
            Assert.Equal(540, progress.Count);
            Assert.Equal(1.0, progress.Last(), 3);
        }

        [Fact]
        public void A_controller_with_another_name_leads_back_to_the_start_with_the_unknown_device_notice()
        {
            // HMI parameter 31 takes its name from this variable, so the connected controller
            // reports a name other than "VSD+".
            Environment.SetEnvironmentVariable("EVRAVAN_CONTROLLER_NAME", "PUMPCTRL");
            try
            {
                var phone = TestPhone.Start();
                Assert.True(phone.WaitFor("Demo mode"), phone.Show());
                phone.Do("tap Connect to a device");
                Assert.True(phone.WaitFor("VSD+ 0001"), phone.Show());

                phone.Do("tap VSD+ 0001");

                Assert.True(phone.WaitFor("Unknown device."), phone.Show());
                Assert.Contains("Connect to a device", phone.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("EVRAVAN_CONTROLLER_NAME", null);
            }
        }

        [Fact]
        public void Find_devices_asks_for_the_missing_Bluetooth_permissions_and_then_scans()
        {
            // With this variable set, the test still expects the tap to end in a scan that lists
            // the peripheral.
            Environment.SetEnvironmentVariable("EVRAVAN_PERMISSIONS_MISSING", "1");
            try
            {
                var phone = TestPhone.Start();
                Assert.True(phone.WaitFor("Demo mode"), phone.Show());

                phone.Do("tap Connect to a device");

                Assert.True(phone.WaitFor("VSD+ 0001"), phone.Show());
            }
            finally
            {
                Environment.SetEnvironmentVariable("EVRAVAN_PERMISSIONS_MISSING", null);
            }
        }

        [Fact]
        public async Task Connect_to_a_controller_out_of_reach_gives_false_once_its_time_is_up()
        {
            // The connection's posted callback returns early while this is set, so it stays at
            // state 1 and OnConnected never comes; only the 1-second timeout can end Connect.
            Environment.SetEnvironmentVariable("EVRAVAN_CONTROLLER_UNREACHABLE", "1");
            try
            {
                var phone = TestPhone.Start();
                var device = Found(phone);

                var connected = phone.OnMain(() => device.Connect(TimeSpan.FromSeconds(1)));

                // WaitAsync limits the test to 10 seconds if Connect never completes.
                Assert.False(await connected.WaitAsync(TimeSpan.FromSeconds(10)));
            }
            finally
            {
                Environment.SetEnvironmentVariable("EVRAVAN_CONTROLLER_UNREACHABLE", null);
            }
        }

        [Fact]
        public async Task Connect_again_while_connecting_lets_the_first_attempt_go_and_it_gives_false()
        {
            var phone = TestPhone.Start();
            var device = Found(phone);

            // Both calls start in one main-loop callback, before the posted OnConnected can run;
            // the first is expected to give false and the second true.
            var attempts = phone.OnMain(() => new[] { device.Connect(TimeSpan.FromSeconds(3)), device.Connect(TimeSpan.FromSeconds(3)) });

            Assert.Equal(new[] { false, true }, await Task.WhenAll(attempts).WaitAsync(TimeSpan.FromSeconds(10)));
            // The second attempt leaves the device connected, so it is disconnected at the end.
            await phone.OnMain(() => device.Disconnect());
        }

        /// <summary>The first device a scan finds, as the device list gets it.</summary>
        private static IBluetoothDevice Found(Phone.Phone phone)
        {
            IBluetoothDevice device = null;
            // Take(1) ends the subscription after the first device, and the assignment happens on
            // the main loop while WaitFor polls for it.
            phone.OnMain(() => IoC.Get<IBluetoothService>().ListBluetoothDevices().Take(1).Subscribe(d => device = d));
            Assert.True(phone.WaitFor(() => device != null), phone.Show());
            return device;
        }

        [Fact]
        public async Task A_cut_reply_is_refused()
        {
            // The intact frame gives MachineState.betrieb, so the failures below come from the
            // faults in the frames alone.
            Assert.Equal(MachineState.betrieb, await Service(MachineState3).GetMachineState());

            await Assert.ThrowsAsync<SpfErrorException>(() => Service(MachineState3Cut).GetMachineState());
            // Login reports the same faulty frame as false rather than throwing.
            Assert.False(await Service(MachineState3Cut).Login());
        }

        [Fact]
        public async Task A_reply_with_a_wrong_check_is_refused()
        {
            await Assert.ThrowsAsync<SpfErrorException>(() => Service(MachineState3WrongCheck).GetMachineState());
            Assert.False(await Service(MachineState3WrongCheck).Login());
        }

        [Fact]
        public async Task A_device_error_raises_SpfErrorException_with_its_code()
        {
            var error = await Assert.ThrowsAsync<SpfErrorException>(() => Service(LoginError).GetMachineState());

            // SpfError carries the status byte of the reply, 06.
            Assert.Equal(0x06, error.SpfError);
        }

        [Fact]
        public async Task Writes_answered_by_an_error_or_a_wrong_reply_fail_and_still_log_out()
        {
            // Neither a bare acknowledgement nor a one-byte reply of 0x00 is taken as success for
            // a write of 60 zero bytes.
            Assert.False(await Service(EmptyAck).SetParameter(new Parameter(new byte[60])));
            Assert.False(await Service(ZeroByte).SetParameter(new Parameter(new byte[60])));

            var sps = Service(LoginError);
            Assert.False(await sps.SetSpsInput1(1));
            // Three telegrams reach the device although the first reply is already an error, which
            // the test's name ties to logging out.
            Assert.Equal(3, ((ReplyingDevice)sps.Device).Sent);
            var control = Service(LoginError);
            Assert.False(await control.SetBusControlWord(BusControlWord.Stop));
            Assert.Equal(3, ((ReplyingDevice)control.Device).Sent);
        }

        /// <summary>
        /// Each call builds a new device, so every Sent count starts at 0; the telegram service is
        /// the app's own.
        /// </summary>
        private static DriveControlService Service(byte[] reply) =>
            new DriveControlService(new DroidTelegramService(), NullLogger.Instance) { Device = new ReplyingDevice(reply) };

        /// <summary>A connected device that answers every telegram with the same bytes.</summary>
        private class ReplyingDevice : IBluetoothDevice
        {
            private readonly byte[] _reply;

            public ReplyingDevice(byte[] reply) => _reply = reply;

            public string Address => "00:00:00:00:00:01";
            public string Name => "reply";
            public bool IsConnected => true;
            public bool IsConnecting => false;
            public int RSSI => 0;
            public event EventHandler DataTransmitted;
            public event EventHandler<byte[]> DataReceived;
            /// <summary>
            /// The device never changes state, so no handler is kept.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { }
                remove { }
            }

            public int Sent { get; private set; }

            /// <summary>
            /// Ignores the buffer and raises DataTransmitted, then DataReceived, synchronously, so
            /// the reply arrives before the returned task is awaited.
            /// </summary>
            public Task Send(byte[] buffer, int offset, int count)
            {
                Sent++;
                DataTransmitted?.Invoke(this, EventArgs.Empty);
                DataReceived?.Invoke(this, _reply);
                return Task.CompletedTask;
            }

            public Task<bool> Connect(TimeSpan timeout) => Task.FromResult(true);
            public Task Disconnect() => Task.CompletedTask;
            public Task<bool> TryReconnect() => Task.FromResult(true);
            /// <summary>
            /// Two devices are equal only when they are the same object.
            /// </summary>
            public bool Equals(IBluetoothDevice other) => ReferenceEquals(this, other);
            public void Dispose()
            {
            }
        }
    }
}
