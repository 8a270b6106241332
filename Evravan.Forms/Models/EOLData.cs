/*
 * Parses a 32-byte end-of-line block in two ways: typed fields through a DataReader, and display
 * strings built from a copy of the raw bytes at fixed offsets. Both readings rest on one layout:
 * hw_stand 0–1, sw_stand 2–3, para_stand 4–5, cdb_art_index 6, artikel_nummer 7–10, serial 11–23,
 * reserve 24–27, inveor_variante 28, dauerlauf_min 29–30, io_byte 31. Changing a field's size or
 * order means updating the reads, the array lengths and the string offsets together. ToString
 * joins the display strings.
 */
using System.Linq;
using System.Text;

namespace Evravan.Forms.Models
{
    public class EOLdata
    {
        #region Fields

        /// <summary>
        /// The 32-byte copy the display strings index into; it stays null after the parameterless
        /// constructor.
        /// </summary>
        private readonly byte[] _data;

        #endregion

        #region Properties

        public virtual ushort hw_stand { get; set; }

        public virtual ushort sw_stand { get; set; }

        public virtual ushort para_stand { get; set; }

        public virtual byte cdb_art_index { get; set; }

        public virtual uint artikel_nummer { get; set; }

        /// <summary>
        /// The lengths 13 and 4 match the serial span 11–23 and the reserve span 24–27 that the
        /// display strings assume.
        /// </summary>
        public virtual byte[] serial_nummer { get; set; } = new byte[13];

        public virtual byte[] reserve { get; set; } = new byte[4];

        public virtual byte inveor_variante { get; set; }

        public virtual ushort dauerlauf_min { get; set; }

        public virtual byte io_byte { get; set; }

        #region string

        public virtual string hw_stand_string { get; set; }

        public virtual string sw_stand_string { get; set; }

        public virtual string para_stand_string { get; set; }

        public virtual string cdb_art_index_string { get; set; }

        public virtual string artikel_nummer_string { get; set; }

        public virtual string serial_nummer_string { get; set; }

        public virtual string inveor_variante_string { get; set; }

        public virtual string dauerlauf_min_string { get; set; }

        public virtual string io_byte_string { get; set; }

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves _data and every display string null.
        /// </summary>
        public EOLdata()
        {

        }

        /// <summary>
        ///     Ctor that also parses the data.
        /// </summary>
        public EOLdata(byte[] data, int startIndex = 0)
        {
            // The string forms below index _data from 0, so it holds the block from startIndex on.
            _data = data.Skip(startIndex).Take(32).ToArray();

            // The reader works on the original array from startIndex, while the strings below use
            // the copy in _data; both see the same 32 bytes.
            DataReader reader = ParsingUtils.GetReader(data, startIndex, 32);

            hw_stand = reader.ReadUInt16();
            sw_stand = reader.ReadUInt16();
            para_stand = reader.ReadUInt16();
            cdb_art_index = reader.ReadByte();
            artikel_nummer = reader.ReadUInt32();
            reader.ReadBytes(serial_nummer, 0, -1);
            reader.ReadBytes(reserve, 0, -1);
            inveor_variante = reader.ReadByte();
            dauerlauf_min = reader.ReadUInt16();
            io_byte = reader.ReadByte();

            // The strings print raw bytes as two-digit hex in stored order, whatever byte order
            // the reader uses for the numbers: bytes 0x01, 0x23 give "0123" here and "01.23" for
            // sw_stand.
            hw_stand_string = $"{_data[0]:X2}{_data[1]:X2}";
            sw_stand_string = $"{_data[2]:X2}.{_data[3]:X2}";
            para_stand_string = $"{_data[4]:X2}.{_data[5]:X2}";
            cdb_art_index_string = $"{_data[6]:X2}";
            // Groups the four bytes as "AA BBCC DD", e.g. 0x00 0x12 0x34 0x56 gives "00 1234 56".
            artikel_nummer_string = $"{_data[7]:X2} {_data[8]:X2}{_data[9]:X2} {_data[10]:X2}";
            // Encoding.ASCII turns bytes above 0x7F into '?', and zero padding stays in the string
            // as NUL characters.
            serial_nummer_string = Encoding.ASCII.GetString(_data, 11, 13);
            // Must come after inveor_variante is read, because the helper switches on that
            // property.
            inveor_variante_string = GetPresentableInveorVariant();
            // The reserve bytes 24–27 and the variant byte 28 are skipped here; the variant got
            // its text just above.
            dauerlauf_min_string = $"{_data[29]:X2}{_data[30]:X2}";
            io_byte_string = $"{_data[31]:X2}";
        }

        #endregion

        #region Methods

        /// <summary>
        /// Concatenating a null string prints nothing, so on an unparsed instance only the labels
        /// and units appear.
        /// </summary>
        public override string ToString()
        {
            return
                "HW-Stand: " + hw_stand_string + "\n" +
                "SW-Stand: " + sw_stand_string + "\n" +
                "Parameter-Stand: " + para_stand_string + "\n" +
                "Index: " + cdb_art_index_string + "\n" +
                "Artikelnummer: " + artikel_nummer_string + "\n" +
                "Serial: " + serial_nummer_string + "\n" +
                "Dauerlaufprüfung: " + dauerlauf_min_string + " Minuten\n" +
                "I.O.-Byte: " + io_byte_string + "";
        }

        /// <summary>
        /// Values 1 and 255 both give "MC/PC", 2 gives "MP", 3 gives "MPM"; any other value,
        /// including 0, gives "???".
        /// </summary>
        private string GetPresentableInveorVariant()
        {
            switch (inveor_variante)
            {
                case 1:
                case 255:
                    return "MC/PC";

                case 2:
                    return "MP";

                case 3:
                    return "MPM";

                default:
                    return "???";
            }
        }

        #endregion
    }
}
