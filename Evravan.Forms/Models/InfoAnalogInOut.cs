/*
 * Decodes two analog inputs and two analog outputs as four floats from the first 16 bytes of the
 * array, always starting at offset 0; the parameterless constructor leaves them at zero.
 */
namespace Evravan.Forms.Models
{
    public class InfoAnalogInOut
    {
        public virtual float an_in_1 { get; set; }
        public virtual float an_in_2 { get; set; }
        public virtual float an_out_1 { get; set; }
        public virtual float an_out_2 { get; set; }

        public InfoAnalogInOut()
        { }

        public InfoAnalogInOut(byte[] data)
        {
            var reader = data.GetReader(0, 16);

            an_in_1 = reader.ReadFloat();
            an_in_2 = reader.ReadFloat();
            an_out_1 = reader.ReadFloat();
            an_out_2 = reader.ReadFloat();
        }
    }
}
