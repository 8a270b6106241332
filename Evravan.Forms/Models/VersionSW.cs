/*
 * Decodes three version numbers from a 32-byte block, taken from the 32-bit ints at offsets 0, 8
 * and 24, and also formats each one as two hex bytes.
 */
namespace Evravan.Forms.Models
{
    public class VersionSW
    {
        public virtual int appl_aktuelle_applikationsversion { get; set; }
        public virtual int entwicklungsversion { get; set; }
        public virtual int openpcs_aktuelle_openpcsversion { get; set; }

        public virtual string appl_aktuelle_applikationsversion_string { get; set; }
        public virtual string entwicklungsversion_string { get; set; }
        public virtual string openpcs_aktuelle_openpcsversion_string { get; set; }

        public VersionSW()
        { }

        public VersionSW(byte[] data, int startIndex = 0)
        {
            var reader = data.GetReader(startIndex, 32);

            appl_aktuelle_applikationsversion = reader.ReadInt32();
            // These discarded reads skip the ints at offsets 4, 12, 16 and 20 so that the next
            // value lands at the right offset; the last 4 bytes are never read.
            reader.ReadInt32();

            entwicklungsversion = reader.ReadInt32();
            reader.ReadInt32();
            reader.ReadInt32();
            reader.ReadInt32();

            openpcs_aktuelle_openpcsversion = reader.ReadInt32();

            // The strings use the two low bytes of each int, higher byte first: bytes 0x89 then
            // 0x03 at offsets 0 and 1 give "03.89". The upper two bytes are not shown.
            appl_aktuelle_applikationsversion_string = $"{data[startIndex + 1]:x2}.{data[startIndex]:x2}";
            entwicklungsversion_string = $"{data[startIndex + 9]:x2}.{data[startIndex + 8]:x2}";
            openpcs_aktuelle_openpcsversion_string = $"{data[startIndex + 25]:x2}.{data[startIndex + 24]:x2}";
        }

        public override string ToString()
        {
            return $"Gesamt-SW Version Inveor: {appl_aktuelle_applikationsversion_string}\n" +
                   $"Zwischenversionen für die Entwicklung : {entwicklungsversion_string}\n" +
                   $"OpenPCS-SW Version: {openpcs_aktuelle_openpcsversion_string}";
        }
    }
}
