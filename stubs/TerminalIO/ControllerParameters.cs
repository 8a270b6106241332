// Stand-in for the motor-drive controller's parameters, HMI parameters and error history (fixed values at start).
using System;
using System.Collections.Generic;

namespace Com.Jalvemex.Terminalio
{
    internal sealed partial class Controller
    {
        /// <summary>Name of the controller in HMI parameter 31; EVRAVAN_CONTROLLER_NAME gives it another.</summary>
        private static string DeviceName => Environment.GetEnvironmentVariable("EVRAVAN_CONTROLLER_NAME") ?? "VSD+";

        /// <summary>Value of HMI parameter 8: the expert-mode password.</summary>
        private const int ExpertPassword = 4711;

        private readonly Dictionary<int, byte[]> _parameters = new Dictionary<int, byte[]>();
        private readonly Dictionary<int, byte[]> _hmiParameters = new Dictionary<int, byte[]>();

        /// <summary>
        /// Error history: 20 entries, newest first, fehlercode 0 marks an empty one. The errors the
        /// controller starts with latched (3, 33) were written into it when they occurred.
        /// </summary>
        private readonly byte[][] _errorHistory =
        {
            ErrorEntry(33, 9_718_200, 48.5f, 42f, 565f, 4.6f, 2150f),
            ErrorEntry(12, 8_640_000, 43.5f, 42f, 560f, 4.7f, 150f),
            ErrorEntry(3, 5_184_000, 51f, 50f, 612f, 5.2f, 200f),
            ErrorEntry(27, 1_296_000, 38f, 30f, 548f, 3.9f, 100f),
            new byte[48], new byte[48], new byte[48], new byte[48], new byte[48], new byte[48], new byte[48], new byte[48],
            new byte[48], new byte[48], new byte[48], new byte[48], new byte[48], new byte[48], new byte[48], new byte[48],
        };

        /// <summary>
        /// Indexes the app shows as dropdowns (its ParameterHelperService) that have no items of
        /// their own in the device texts: Off/On (pvalue_110), values 0..1.
        /// </summary>
        private static readonly int[] OffOnParameters =
        {
            6, 19, 28, 40, 42, 50, 53, 56, 59, 62, 65, 81, 82, 110, 111, 112, 113, 114, 115, 116, 117, 118, 119, 120,
            121, 122, 123, 124, 125, 133, 134, 135, 136, 137, 138, 139, 142, 160, 171, 174, 175, 176, 177, 178, 179,
            183, 186, 188, 264, 341, 367, 368, 376, 387, 393, 394, 396, 403, 408,
        };

        /// <summary>
        /// Named parameters: index, group, English and German name (16 ASCII), unit, limits and
        /// value. The read level is 1 and the write level 2 unless given.
        /// </summary>
        private static readonly (int index, int group, string en, string de, string unit, float lo, float hi, float value, int rd, int wr)[] Named =
        {
            (0, 1, "Min frequency", "Min. Frequenz", "Hz", 0, 120, 20, 1, 2),
            (1, 1, "Max frequency", "Max. Frequenz", "Hz", 0, 120, 50, 1, 2),
            (3, 1, "Braking time", "Bremszeit", "s", 0.1f, 1000, 5, 1, 2),
            (4, 1, "Ramp-up time", "Hochlaufzeit", "s", 0.1f, 1000, 5, 1, 2),
            (5, 2, "Setpoint source", "Sollwertquelle", "", 0, 3, 1, 1, 2),
            (7, 2, "Start/stop src.", "Start/Stopp-Qu.", "", 0, 14, 1, 1, 2),
            (8, 2, "Enable method", "Freigabemethode", "", 0, 2, 0, 1, 2),
            (9, 3, "Fixed freq. 1", "Festfrequenz 1", "Hz", 0, 120, 10, 1, 2),
            (10, 3, "Fixed freq. 2", "Festfrequenz 2", "Hz", 0, 120, 20, 1, 2),
            (11, 3, "Fixed freq. 3", "Festfrequenz 3", "Hz", 0, 120, 30, 1, 2),
            (12, 3, "Fixed freq. 4", "Festfrequenz 4", "Hz", 0, 120, 35, 1, 2),
            (13, 3, "Fixed freq. 5", "Festfrequenz 5", "Hz", 0, 120, 40, 1, 2),
            (14, 3, "Fixed freq. 6", "Festfrequenz 6", "Hz", 0, 120, 45, 1, 2),
            (15, 3, "Fixed freq. 7", "Festfrequenz 7", "Hz", 0, 120, 50, 1, 2),
            (25, 2, "AI1 mode", "AE1 Modus", "", 0, 1, 1, 1, 2),
            (26, 2, "AI1 lower limit", "AE1 untere Gr.", "%", 0, 100, 0, 1, 2),
            (27, 2, "AI1 upper limit", "AE1 obere Gr.", "%", 0, 100, 100, 1, 2),
            (34, 2, "AI2 mode", "AE2 Modus", "", 0, 1, 1, 1, 2),
            (35, 2, "AI2 lower limit", "AE2 untere Gr.", "%", 0, 100, 0, 1, 2),
            (36, 2, "AI2 upper limit", "AE2 obere Gr.", "%", 0, 100, 100, 1, 2),
            (41, 2, "Direction", "Drehrichtung", "", 0, 3, 0, 1, 2),
            (55, 3, "Fixed freq. mode", "FF-Modus", "", 0, 2, 0, 1, 2),
            (103, 4, "PV1 unit", "PW1 Einheit", "", 0, 3, 0, 1, 2),
            (104, 4, "PV1 minimum", "PW1 Minimum", "", -1000, 1000, 0, 1, 2),
            (105, 4, "PV1 maximum", "PW1 Maximum", "", -1000, 1000, 10, 1, 2),
            (106, 4, "PV2 unit", "PW2 Einheit", "", 0, 3, 0, 1, 2),
            (107, 4, "PV2 minimum", "PW2 Minimum", "", -1000, 1000, 0, 1, 2),
            (108, 4, "PV2 maximum", "PW2 Maximum", "", -1000, 1000, 16, 1, 2),
            (150, 5, "Start/stop", "Start/Stopp", "", 0, 1, 1, 1, 2),
            (151, 4, "Power unit", "Leistungseinheit", "", 0, 1, 0, 1, 2),
            (152, 6, "Next service", "Naechster Serv.", "h", 0, 100000, 3000, 1, 2),
            (153, 6, "Service interval", "Serviceintervall", "h", 0, 100000, 3000, 1, 2),
            (257, 8, "en", "de", "", 0, 0, 0, 5, 5),
            (309, 8, "IGBT temp. max", "IGBT-Temp. max", "C", 0, 110, 95, 3, 5),
            (310, 8, "IGBT temp. min", "IGBT-Temp. min", "C", -40, 0, -25, 3, 5),
            (324, 7, "Motor voltage", "Motorspannung", "V", 0, 480, 400, 1, 2),
            (326, 7, "Motor current", "Motorstrom", "A", 0, 20, 4.9f, 1, 2),
            (327, 7, "Motor power", "Motorleistung", "kW", 0, 11, 2.2f, 1, 2),
            (328, 7, "Motor cos phi", "Motor cos phi", "", 0.5f, 1, 0.82f, 1, 2),
            (329, 7, "Motor speed", "Motordrehzahl", "rpm", 0, 4000, 1440, 1, 2),
            (330, 7, "Motor frequency", "Motorfrequenz", "Hz", 0, 120, 50, 1, 2),
            (371, 7, "Stator resist.", "Statorwiderstand", "Ohm", 0, 100, 2.35f, 1, 2),
            (372, 7, "Rotor resist.", "Rotorwiderstand", "Ohm", 0, 100, 1.9f, 3, 5),
            (373, 7, "Leakage induct.", "Streuinduktivit.", "mH", 0, 1000, 12.5f, 1, 2),
        };

        /// <summary>
        /// Parameters 0..511: the named ones above; the others "Parameter n" in groups 16..23 by
        /// index, from 400 on for expert mode (read levels 3..5). HMI parameters 1, 2, 4, 5, 7, 8
        /// and 31 open the app's menus, 31 carries the device name and 8 the password.
        /// </summary>
        private void MakeParameters()
        {
            var groupIndex = new int[32];
            foreach (var p in Named)
            {
                _parameters[p.index] = Record(p.index, p.group, groupIndex[p.group]++, p.rd, p.wr, p.de, p.en, p.unit, p.lo, p.hi, p.value);
            }
            for (var i = 0; i < 512; i++)
            {
                if (_parameters.ContainsKey(i))
                {
                    continue;
                }
                var offOn = Array.IndexOf(OffOnParameters, i) >= 0;
                var expert = i >= 400;
                _parameters[i] = Record(i, 16 + i / 64, i % 64, expert ? 3 + i % 3 : 1, expert ? 5 : 2, $"Parameter {i}", $"Parameter {i}",
                    offOn ? "" : "%", 0, offOn ? 1 : 100, 0);
            }

            _hmiParameters[1] = Record(1, 0, 1, 1, 2, "Istwerte", "Actual values", "", 0, 1, 1);
            _hmiParameters[2] = Record(2, 0, 2, 1, 2, "Parametergruppen", "Parameter groups", "", 0, 1, 1);
            _hmiParameters[4] = Record(4, 0, 4, 1, 2, "Fehlerspeicher", "Error memory", "", 0, 1, 1);
            _hmiParameters[5] = Record(5, 0, 5, 1, 2, "Motorident", "Motor ident", "", 0, 1, 1);
            _hmiParameters[7] = Record(7, 0, 7, 1, 2, "Steuern", "Control", "", 0, 1, 1);
            _hmiParameters[8] = Record(8, 0, 8, 1, 2, "Expertenmodus", "Expert mode", "", 0, 9999, ExpertPassword);
            _hmiParameters[31] = Record(31, 0, 31, 1, 5, DeviceName, DeviceName, "", 0, 0, 0);
        }

        /// <summary>A parameter record of 60 bytes, laid out as the app's Parameter model reads it.</summary>
        private static byte[] Record(int index, int group, int groupIndex, int pwlRd, int pwlWr, string defName, string usrName, string unit, float lo, float hi, float value)
        {
            return Pack(w =>
            {
                w.Write((byte)index);
                w.Write((byte)(index >> 8 & 0x03 | (group & 0x1f) << 2));
                w.Write((byte)(pwlRd & 0x07 | (pwlWr & 0x07) << 3));
                w.Write((byte)groupIndex);
                w.Write(Ascii(defName, 16));
                w.Write(Ascii(usrName, 16));
                w.Write(Ascii(unit, 8));
                w.Write(lo);
                w.Write(hi);
                w.Write(value); // default value
                w.Write(value); // actual value
            });
        }

        /// <summary>An error history entry of 48 bytes.</summary>
        private static byte[] ErrorEntry(uint code, uint time, float igbtTemp, float setpoint, float dcLink, float motorCurrent, float power)
        {
            return Pack(w =>
            {
                w.Write(code);
                w.Write(time); // seconds on mains
                w.Write(0u); // extra data
                w.Write(igbtTemp);
                w.Write(setpoint);
                w.Write(setpoint); // mechanical frequency
                w.Write(dcLink);
                w.Write(400f); // mains voltage
                w.Write(motorCurrent);
                w.Write(310f); // motor voltage
                w.Write(power); // DC link power
                w.Write(40f); // internal temperature
            });
        }
    }
}
