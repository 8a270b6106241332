/*
 * Decodes a 16-byte input snapshot starting at startIndex: a 32-bit word of digital input flags
 * followed by three floats. Bits 0 to 14 of the word are split into fifteen bool properties, and
 * higher bits are ignored. The parameterless constructor leaves every value false or zero.
 * ToString prints only the first four digital inputs, freigabe_le and the three analog values, one
 * per line.
 */
namespace Evravan.Forms.Models
{
    public class LOCDataIn
    {
        private readonly uint digIn;

        public virtual bool dig_in1 { get; set; }
        public virtual bool dig_in2 { get; set; }
        public virtual bool dig_in3 { get; set; }
        public virtual bool dig_in4 { get; set; }
        public virtual bool freigabe_le { get; set; }
        public virtual bool quittierung { get; set; }
        public virtual bool digin_anin1 { get; set; }
        public virtual bool digin_anin2 { get; set; }
        public virtual bool ftaster_in1 { get; set; }
        public virtual bool ftaster_in2 { get; set; }
        public virtual bool ftaster_in3 { get; set; }
        public virtual bool ftaster_in4 { get; set; }
        public virtual bool ftaster_in5 { get; set; }
        public virtual bool ftaster_in6 { get; set; }
        public virtual bool dig_in5 { get; set; }

        public virtual float an_in_poti { get; set; }
        public virtual float an_in_1 { get; set; }
        public virtual float an_in_2 { get; set; }

        public LOCDataIn()
        { }

        public LOCDataIn(byte[] data, int startIndex = 0)
        {
            // Throws ArgumentNullException for null data, and ArgumentOutOfRangeException unless
            // at least 16 bytes remain from startIndex; bytes after those 16 are ignored.
            var reader = data.GetReader(startIndex, 16);

            // The reads must stay in this order: each one advances the reader, so the word comes
            // from offset 0 and the floats from offsets 4, 8 and 12.
            digIn = reader.ReadUInt32();
            an_in_poti = reader.ReadFloat();
            an_in_1 = reader.ReadFloat();
            an_in_2 = reader.ReadFloat();

            // Each flag tests one bit, e.g. a word of 0x00000011 sets dig_in1 (bit 0) and
            // freigabe_le (bit 4) and leaves the rest false.
            dig_in1 = (digIn & 0x00000001) != 0;
            dig_in2 = (digIn & 0x00000002) != 0;
            dig_in3 = (digIn & 0x00000004) != 0;
            dig_in4 = (digIn & 0x00000008) != 0;
            freigabe_le = (digIn & 0x00000010) != 0;
            quittierung = (digIn & 0x00000020) != 0;
            digin_anin1 = (digIn & 0x00000040) != 0;
            digin_anin2 = (digIn & 0x00000080) != 0;
            ftaster_in1 = (digIn & 0x00000100) != 0;
            ftaster_in2 = (digIn & 0x00000200) != 0;
            ftaster_in3 = (digIn & 0x00000400) != 0;
            ftaster_in4 = (digIn & 0x00000800) != 0;
            ftaster_in5 = (digIn & 0x00001000) != 0;
            ftaster_in6 = (digIn & 0x00002000) != 0;
            dig_in5 = (digIn & 0x00004000) != 0;
        }

        public override string ToString()
        {
            return
                $"dig_in1: {dig_in1}\n" +
                $"dig_in2: {dig_in2}\n" +
                $"dig_in3: {dig_in3}\n" +
                $"dig_in4: {dig_in4}\n" +
                $"freigabe_le: {freigabe_le}\n" +
                $"an_in_poti: {an_in_poti}\n" +
                $"an_in_1: {an_in_1}\n" +
                $"an_in_2: {an_in_2}";
        }
    }
}
