// Stand-in for the motor-drive controller (a pump frequency inverter) behind a TerminalIO connection: a table store with fixed values that answers the app's telegrams.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Com.Jalvemex.Terminalio
{
    /// <summary>
    /// Keeps a table per index, made with fixed values when the controller starts (each
    /// connection meets a freshly started one). Reads return what it holds, writes replace it and
    /// are printed on the console. Beyond storing, it only acknowledges as the app expects, answers
    /// the SpsInput1 commands with SpsOutput1 bits, and reports self-commissioning for a few
    /// seconds after table 121 is written. With EVRAVAN_CONTROLLER_ERROR_STOP set it starts in
    /// error stop, which the error confirmation (table 133) ends by clearing the latched errors.
    /// Unknown indexes answer SPF_ERR_ADDRESS (0x01).
    /// </summary>
    internal sealed partial class Controller
    {
        private const byte KindRead = 1;
        private const byte ErrAddress = 0x01;
        private const int MachineStateOn = 3;
        private const int MachineStateSelfCom = 4;
        private const int MachineStateErrorStop = 5;
        private static readonly TimeSpan SelfComTime = TimeSpan.FromSeconds(5);

        // SpsInput1 commands (table 169) and the SpsOutput1 bits (table 165) that answer them.
        private const uint CmdConfirm = 0, CmdStart = 1, CmdStop = 2, CmdBoostOn = 4, CmdBoostOff = 8;
        private const uint BitOperating = 1 << 1, BitStartAck = 1 << 2, BitStopAck = 1 << 3, BitRunning = 1 << 4,
            BitOff = 1 << 5, BitBoost = 1 << 6, BitBoostOnAck = 1 << 7, BitBoostOffAck = 1 << 8;

        /// <summary>Writes answered with a payload; every other write gets a bare acknowledgement.</summary>
        private static readonly Dictionary<int, byte[]> WriteAnswers = new Dictionary<int, byte[]>
        {
            { 9, new byte[] { 0x09 } },
            { 108, new byte[] { 0x00 } },
            { 121, new byte[] { 0x00 } },
        };

        private readonly Dictionary<int, byte[]> _tables = new Dictionary<int, byte[]>();
        private DateTime _selfComUntil;

        public Controller()
        {
            MakeParameters();
            _tables[2] = Pack(w =>
            {
                w.Write(new byte[] { 0x01, 0x02 }); // hardware version, shown "0102"
                w.Write(new byte[] { 0x03, 0x89 }); // software version, shown "03.89"
                w.Write(new byte[] { 0x00, 0x12 }); // parameter version, shown "00.12"
                w.Write((byte)0x01); // article index
                w.Write(new byte[] { 0x30, 0x12, 0x45, 0x07 }); // article number, shown "30 1245 07"
                w.Write(Ascii("VSD2401000123", 13)); // serial number
                w.Write(new byte[4]);
                w.Write((byte)2); // variant MP
                w.Write(new byte[] { 0x00, 0x78 }); // endurance run, shown "0078"
                w.Write((byte)0x01); // IO byte
            });
            _tables[66] = Pack(w =>
            {
                w.Write(0x11u); // digital inputs: input 1 and enable
                w.Write(0f); // potentiometer
                w.Write(6.0f); // analog input 1
                w.Write(4.0f); // analog input 2
            });
            _tables[68] = Pack(w =>
            {
                foreach (var value in new[]
                         {
                             565f, 538f, 312f, 2150f, // DC link voltage, rectified input voltage, motor voltage, DC link power
                             3.8f, 4.6f, 2.1f, 4.0f, // DC link current, motor current, field and torque currents
                             2050f, 13.9f, // electrical motor power, torque
                             48.5f, 41f, 55f, // IGBT, internal and motor temperature
                             42f, 42f, 1210f, 41.8f, 0f, 0f // stator frequency, setpoint after ramp, speed, rotor frequency, external frequency, position
                         })
                {
                    w.Write(value);
                }
                w.Write(3u); // motion control state
                w.Write(0u); // error word
                w.Write(0u); // latched error word
            });
            _tables[78] = Float(42f); // frequency setpoint
            _tables[85] = Pack(w =>
            {
                w.Write(9720000u); // seconds on mains (2700 h)
                w.Write(7452000u); // seconds running (2070 h)
                w.Write(412u); // power-on cycles
                w.Write(46.2f); // mean IGBT temperature
                w.Write(5.1f); // mean motor current peak
                w.Write(15870f); // electrical energy (kWh)
                w.Write(2.2f); // power class
            });
            _tables[88] = BitConverter.GetBytes(Environment.GetEnvironmentVariable("EVRAVAN_CONTROLLER_ERROR_STOP") != null ? MachineStateErrorStop : MachineStateOn);
            _tables[89] = Pack(w =>
            {
                w.Write(0x0389); // application version 03.89
                w.Write(0);
                w.Write(0x0002); // development version 00.02
                w.Write(new byte[12]);
                w.Write(0x0215); // OpenPCS version 02.15
                w.Write(0);
            });
            _tables[114] = new byte[] { 1, 0, 1, 0, 0 }; // digital outputs 1, 2, relays 1, 2, virtual output
            _tables[115] = Pack(w =>
            {
                w.Write(6.0f); // analog input 1
                w.Write(4.0f); // analog input 2
                w.Write(8.4f); // analog output 1
                w.Write(0f); // analog output 2
            });
            _tables[117] = BitConverter.GetBytes(0x00000004u); // latched application errors
            _tables[118] = BitConverter.GetBytes(0u); // power stage errors
            _tables[119] = BitConverter.GetBytes(0x00000002u); // latched power stage errors
            _tables[141] = BitConverter.GetBytes(0u); // application errors
            _tables[138] = Float(61.5f); // PID actual value
            _tables[139] = Float(62f); // PID setpoint
            _tables[152] = BitConverter.GetBytes(0x0237u); // status word
            _tables[158] = Float(1210f); // speed
            _tables[165] = BitConverter.GetBytes(BitOperating | BitRunning); // SpsOutput1
            _tables[166] = Float(42f);
            _tables[167] = Float(0f);
            _tables[168] = Float(0f);
            _tables[169] = BitConverter.GetBytes(CmdConfirm); // SpsInput1
            _tables[170] = Float(50f);
            _tables[171] = Float(0f);
            _tables[173] = Float(0f);
            _tables[179] = new byte[] { 0 }; // application type STANDARD
            _tables[184] = Float(0f); // bus setpoint
            _tables[185] = BitConverter.GetBytes(0x045Eu); // control word
            _tables[194] = new byte[] { 1 }; // active parameter set: actual values
        }

        /// <summary>
        /// Answers one request frame (as the app transmits it) with one reply frame.
        /// </summary>
        public byte[] Answer(byte[] frame)
        {
            var head = new byte[4];
            var length = new byte[1];
            var data = new byte[250];
            if (Spf.ReadRequest(new[] { (byte)frame.Length }, frame, head, length, data) == 0)
            {
                return Reply(Spf.ErrChecksum, Array.Empty<byte>());
            }
            Array.Resize(ref data, length[0]);
            var index = head[1] | head[2] << 8;
            if (head[0] == KindRead)
            {
                return Read(index);
            }
            if (head[3] == 1)
            {
                return Query(index, data);
            }
            Write(index, data);
            return Reply(0, WriteAnswers.TryGetValue(index, out var answer) ? answer : Array.Empty<byte>());
        }

        private byte[] Read(int index)
        {
            if (index == 88 && DateTime.UtcNow < _selfComUntil)
            {
                return Reply(0, BitConverter.GetBytes(MachineStateSelfCom));
            }
            return _tables.TryGetValue(index, out var table) ? Reply(0, table) : Reply(ErrAddress, Array.Empty<byte>());
        }

        /// <summary>Write-read: the data selects a parameter (9), an HMI parameter (90) or an error history entry (116).</summary>
        private byte[] Query(int index, byte[] data)
        {
            byte[] found = null;
            switch (index)
            {
                case 9:
                    _parameters.TryGetValue(data[0] | data[1] << 8, out found);
                    break;
                case 90:
                    _hmiParameters.TryGetValue(data[0] | data[1] << 8, out found);
                    break;
                case 116:
                    found = data[0] < _errorHistory.Length ? _errorHistory[data[0]] : null;
                    break;
            }
            return found != null ? Reply(0, found) : Reply(ErrAddress, Array.Empty<byte>());
        }

        private void Write(int index, byte[] data)
        {
            switch (index)
            {
                case 9:
                    var record = data[..60];
                    var number = record[0] | (record[1] & 0x03) << 8;
                    _parameters[number] = record;
                    Console.WriteLine($"[Controller] parameter {number} ({Text(record, 20, 16)}) = {BitConverter.ToSingle(record, 56)} (default {BitConverter.ToSingle(record, 52)})");
                    return;
                case 121:
                    _selfComUntil = DateTime.UtcNow + SelfComTime;
                    break;
                case 133:
                    _tables[117] = BitConverter.GetBytes(0u);
                    _tables[119] = BitConverter.GetBytes(0u);
                    _tables[88] = BitConverter.GetBytes(MachineStateOn);
                    break;
                case 169:
                    _tables[165] = BitConverter.GetBytes(SpsOutput1(BitConverter.ToUInt32(_tables[165], 0), BitConverter.ToUInt32(data, 0)));
                    break;
            }
            _tables[index] = data;
            Console.WriteLine($"[Controller] table {index} = {BitConverter.ToString(data)}");
        }

        /// <summary>
        /// SpsOutput1 after an SpsInput1 command: start and stop are acknowledged on bits 2 and 3,
        /// boost on and off on bits 7 and 8, and the confirmation clears the acknowledgements.
        /// </summary>
        private static uint SpsOutput1(uint bits, uint command)
        {
            switch (command)
            {
                case CmdStart:
                    return (bits | BitStartAck | BitRunning | BitOperating) & ~BitOff;
                case CmdStop:
                    return (bits | BitStopAck | BitOff) & ~(BitRunning | BitOperating);
                case CmdBoostOn:
                    return bits | BitBoostOnAck | BitBoost;
                case CmdBoostOff:
                    return (bits | BitBoostOffAck) & ~BitBoost;
                case CmdConfirm:
                    return bits & ~(BitStartAck | BitStopAck | BitBoostOnAck | BitBoostOffAck);
                default:
                    return bits;
            }
        }

        private static byte[] Reply(byte status, byte[] data)
        {
            var length = new byte[1];
            var frame = new byte[250];
            Spf.CreateReply(status, new[] { (byte)data.Length }, data, length, frame);
            return frame[..length[0]];
        }

        private static byte[] Pack(Action<BinaryWriter> write)
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
            {
                write(writer);
            }
            return stream.ToArray();
        }

        private static byte[] Float(float value) => BitConverter.GetBytes(value);

        /// <summary>ASCII text in a field of the given width, padded with 0x00.</summary>
        private static byte[] Ascii(string text, int width)
        {
            var bytes = new byte[width];
            System.Text.Encoding.ASCII.GetBytes(text, 0, Math.Min(text.Length, width), bytes, 0);
            return bytes;
        }

        private static string Text(byte[] data, int offset, int width) =>
            System.Text.Encoding.ASCII.GetString(data, offset, width).TrimEnd('\0');

        /// <summary>The device side of the stand-in libspf.so (stubs/spf/spf.c), which holds the telegram format.</summary>
        private static class Spf
        {
            public const byte ErrChecksum = 0x81;

            [DllImport("libspf.so", CallingConvention = CallingConvention.Cdecl)]
            public static extern int ReadRequest(byte[] frameLength, byte[] frame, [In, Out] byte[] head, [In, Out] byte[] length, [In, Out] byte[] data);

            [DllImport("libspf.so", CallingConvention = CallingConvention.Cdecl)]
            public static extern void CreateReply(byte status, byte[] dataLength, byte[] data, [In, Out] byte[] length, [In, Out] byte[] frame);
        }
    }
}
