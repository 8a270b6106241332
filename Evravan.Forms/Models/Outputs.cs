/*
 * Decodes exactly five bytes into five output flags, where only a byte of 1 counts as on (2 or
 * 0xFF read as false); null or any other length throws ArgumentException.
 */
using System;

namespace Evravan.Forms.Models
{
    public class Outputs
    {
        public bool Dig_Out1 { get; set; }
        public bool Dig_Out2 { get; set; }
        public bool Relais1 { get; set; }
        public bool Relais2 { get; set; }
        public bool VirtOut1 { get; set; }

        public Outputs()
        { }

        public Outputs(byte[] data)
        {
            if (data == null || data.Length != 5)
                throw new ArgumentException("Wrong data!", "data");

            Dig_Out1 = data[0] == 1;
            Dig_Out2 = data[1] == 1;
            Relais1 = data[2] == 1;
            Relais2 = data[3] == 1;
            VirtOut1 = data[4] == 1;
        }
    }
}
