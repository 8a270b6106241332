/*
 * Decodes a 4-byte block: a 16-bit mc_state followed by two bytes passed to UStoInfo, which reads
 * STO flags only from the first of them.
 */
namespace Evravan.Forms.Models
{
    public class UMCSSTO
    {
        public virtual ushort mc_state { get; set; }
        public virtual UStoInfo sto_info { get; set; }

        public UMCSSTO()
        { }

        public UMCSSTO(byte[] data, int startIndex = 0)
        {
            var reader = data.GetReader(startIndex, 4);

            mc_state = reader.ReadUInt16();
            byte[] stoBytes = new byte[2];
            reader.ReadBytes(stoBytes, 0);
            sto_info = new UStoInfo(stoBytes, 0);
        }

        public override string ToString()
        {
            return $"mc_state: {mc_state}\nsto_info: {sto_info}";
        }
    }
}
