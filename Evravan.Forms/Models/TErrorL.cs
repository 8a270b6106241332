/*
 * Decodes a three-byte error bit field starting at startIndex into 23 bool flags, one bit each:
 * all eight bits of the first two bytes and bits 0 to 6 of the third. Bit 7 of the third byte and
 * any later bytes are ignored. The parameterless constructor leaves every flag false, and ToString
 * prints every flag as a name: value line.
 */
namespace Evravan.Forms.Models
{
    public class TErrorL
    {
        public TErrorL()
        { }
        /// <summary>
        /// Indexes the array directly without a DataReader, so null data throws
        /// NullReferenceException and fewer than three bytes from startIndex throws
        /// IndexOutOfRangeException.
        /// </summary>
        public TErrorL(byte[] data, int startIndex = 0)
        {
            // Example: a first byte of 0x82 sets overvoltage (bit 1) and overcurrent (bit 7) and
            // clears the other six.
            trip_igbt = (data[startIndex] & 0x01) != 0;
            overvoltage = (data[startIndex] & 0x02) != 0;
            undervoltage = (data[startIndex] & 0x04) != 0;
            overtemp_motor = (data[startIndex] & 0x08) != 0;
            netbreak = (data[startIndex] & 0x10) != 0;
            offset_current = (data[startIndex] & 0x20) != 0;
            overtemp_igbt = (data[startIndex] & 0x40) != 0;
            overcurrent = (data[startIndex] & 0x80) != 0;

            // The second byte keeps the same low-to-high bit order; e.g. 0x05 sets overtemp_pcb
            // and i2t.
            overtemp_pcb = (data[startIndex + 1] & 0x01) != 0;
            loadrelay = (data[startIndex + 1] & 0x02) != 0;
            i2t = (data[startIndex + 1] & 0x04) != 0;
            earth_leakage = (data[startIndex + 1] & 0x08) != 0;
            versions_fehler = (data[startIndex + 1] & 0x10) != 0;
            motorphasebreak = (data[startIndex + 1] & 0x20) != 0;
            param_motor = (data[startIndex + 1] & 0x40) != 0;
            param_drive = (data[startIndex + 1] & 0x80) != 0;

            // The third byte uses only bits 0 to 6, so a value of 0x80 leaves all seven of these
            // flags false.
            no_valid_param = (data[startIndex + 2] & 0x01) != 0;
            it_integral = (data[startIndex + 2] & 0x02) != 0;
            spi_communication = (data[startIndex + 2] & 0x04) != 0;
            hw_enable_path = (data[startIndex + 2] & 0x08) != 0;
            ramp = (data[startIndex + 2] & 0x10) != 0;
            pull_out = (data[startIndex + 2] & 0x20) != 0;
            generic = (data[startIndex + 2] & 0x40) != 0;
        }

        public virtual bool trip_igbt { get; set; }
        public virtual bool overvoltage { get; set; }
        public virtual bool undervoltage { get; set; }
        public virtual bool overtemp_motor { get; set; }
        public virtual bool netbreak { get; set; }
        public virtual bool offset_current { get; set; }
        public virtual bool overtemp_igbt { get; set; }
        public virtual bool overcurrent { get; set; }
        public virtual bool overtemp_pcb { get; set; }
        public virtual bool loadrelay { get; set; }
        public virtual bool i2t { get; set; }
        public virtual bool earth_leakage { get; set; }
        public virtual bool versions_fehler { get; set; }
        public virtual bool motorphasebreak { get; set; }
        public virtual bool param_motor { get; set; }
        public virtual bool param_drive { get; set; }
        public virtual bool no_valid_param { get; set; }
        public virtual bool it_integral { get; set; }
        public virtual bool spi_communication { get; set; }
        public virtual bool hw_enable_path { get; set; }
        public virtual bool ramp { get; set; }
        public virtual bool pull_out { get; set; }
        public virtual bool generic { get; set; }

        public override string ToString()
        {
            return
                $"trip_igbt: {trip_igbt}\n" +
                $"overvoltage: {overvoltage}\n" +
                $"undervoltage: {undervoltage}\n" +
                $"overtemp_motor: {overtemp_motor}\n" +
                $"netbreak: {netbreak}\n" +
                $"offset_current: {offset_current}\n" +
                $"overtemp_igbt: {overtemp_igbt}\n" +
                $"overcurrent: {overcurrent}\n" +
                $"overtemp_pcb: {overtemp_pcb}\n" +
                $"loadrelay: {loadrelay}\n" +
                $"i2t: {i2t}\n" +
                $"earth_leakage: {earth_leakage}\n" +
                $"versions_fehler: {versions_fehler}\n" +
                $"motorphasebreak: {motorphasebreak}\n" +
                $"param_motor: {param_motor}\n" +
                $"param_drive: {param_drive}\n" +
                $"no_valid_param: {no_valid_param}\n" +
                $"it_integral: {it_integral}\n" +
                $"spi_communication: {spi_communication}\n" +
                $"hw_enable_path: {hw_enable_path}\n" +
                $"ramp: {ramp}\n" +
                $"pull_out: {pull_out}\n" +
                $"generic: {generic}";
        }
    }
}
