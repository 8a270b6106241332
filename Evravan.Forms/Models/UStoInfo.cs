/*
 * Decodes the two low bits of one byte into STO_1 (bit 0) and STO_2 (bit 1); all other bits and
 * bytes are ignored.
 */
namespace Evravan.Forms.Models
{
    public class UStoInfo
    {
        public virtual bool STO_1 { get; set; }
        public virtual bool STO_2 { get; set; }

        public UStoInfo()
        { }

        public UStoInfo(byte[] data, int startIndex = 0)
        {
            STO_1 = (data[startIndex] & 0x01) != 0;
            STO_2 = (data[startIndex] & 0x02) != 0;
        }

        public override string ToString()
        {
            return $"STO_1: {STO_1}\nSTO_2: {STO_2}";
        }
    }
}
