/*
 * Decodes operating counters and averages from a 24-byte or a 28-byte record: three unsigned
 * counters followed by three floats, plus a fourth float in the longer form. The constructor picks
 * the layout from the array length and puts a sentinel in the last value when it is absent.
 * ToString labels every field, one per line.
 */
using System;

namespace Evravan.Forms.Models
{
    public class OperatingData
    {
        public virtual uint netz_betriebs_zeit { get; set; }
        public virtual uint betriebs_zeit { get; set; }
        public virtual uint power_on_zyklen { get; set; }
        public virtual float igbt_temp_mittel { get; set; }
        public virtual float i_motor_peak_mittel { get; set; }
        public virtual float energie_elektr_gesamt { get; set; }
        public virtual float leistungsklasse { get; set; }

        public OperatingData()
        { }

        public OperatingData(byte[] data, int startIndex = 0)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            // The layout is chosen by the total array length, not by the bytes after startIndex:
            // exactly 24 means the short form, and any other length needs 28 bytes from
            // startIndex, or the reader throws ArgumentOutOfRangeException (e.g. for a 26-byte
            // array).
            if (data.Length == 24)
            {
                var reader = data.GetReader(startIndex, 24);

                netz_betriebs_zeit = reader.ReadUInt32();
                betriebs_zeit = reader.ReadUInt32();
                power_on_zyklen = reader.ReadUInt32();
                igbt_temp_mittel = reader.ReadFloat();
                i_motor_peak_mittel = reader.ReadFloat();
                energie_elektr_gesamt = reader.ReadFloat();
                // float.MinValue marks the absent value so it cannot be confused with a real 0.
                leistungsklasse = float.MinValue;
            }
            else
            {
                var reader = data.GetReader(startIndex, 28);

                netz_betriebs_zeit = reader.ReadUInt32();
                betriebs_zeit = reader.ReadUInt32();
                power_on_zyklen = reader.ReadUInt32();
                igbt_temp_mittel = reader.ReadFloat();
                i_motor_peak_mittel = reader.ReadFloat();
                energie_elektr_gesamt = reader.ReadFloat();
                leistungsklasse = reader.ReadFloat();
            }
        }

        public override string ToString()
        {
            return
                $"Zeit in sek am Netz: {netz_betriebs_zeit}\n" +
                $"Zeit in sek mit laufendem Motor: {betriebs_zeit}\n" +
                $"Zähler für \"Power On\"-Zyklen: {power_on_zyklen}\n" +
                $"mittlere IGBT-Temp: {igbt_temp_mittel}\n" +
                $"mittlerer Motorstrom: {i_motor_peak_mittel}\n" +
                $"aufakkumulierte elektr.Energie (gemessen im Zwischenkreis): {energie_elektr_gesamt}\n" +
                $"leistungsklasse (ab sw03.89): {leistungsklasse}";
        }
    }
}
