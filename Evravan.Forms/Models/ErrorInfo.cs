/*
 * Parses a 48-byte error record through a DataReader: three 32-bit unsigned values and then nine
 * floats, read in the order of the constructor's calls. ToString prints each value on its own
 * line, labelled with its property name and without units.
 */
namespace Evravan.Forms.Models
{
    public class ErrorInfo
    {
        #region Constructor

        /// <summary>
        /// Leaves every value at zero, for filling in by hand.
        /// </summary>
        public ErrorInfo()
        {

        }

        /// <summary>
        ///     Ctor that also parses the data.
        /// </summary>
        public ErrorInfo(byte[] data, int startIndex = 0)
        {
            // 48 bytes = 12 fields × 4 bytes: fehlercode at 0, time_stamp at 4, zusatzdaten at 8,
            // then the floats from 12 to 44; the reads below fix this order.
            DataReader reader = ParsingUtils.GetReader(data, startIndex, 48);
            fehlercode = reader.ReadUInt32();
            time_stamp = reader.ReadUInt32();
            zusatzdaten = reader.ReadUInt32();
            igbt_temp = reader.ReadFloat();
            f_soll = reader.ReadFloat();
            f_mech_filter = reader.ReadFloat();
            u_zk = reader.ReadFloat();
            u_netz = reader.ReadFloat();
            i_motor = reader.ReadFloat();
            u_motor = reader.ReadFloat();
            p_zk = reader.ReadFloat();
            innentemp = reader.ReadFloat();
        }

        #endregion

        #region Properties

        public virtual uint fehlercode { get; set; }

        public virtual uint time_stamp { get; set; }

        public virtual uint zusatzdaten { get; set; }

        public virtual float igbt_temp { get; set; }

        public virtual float f_soll { get; set; }

        public virtual float f_mech_filter { get; set; }

        public virtual float u_zk { get; set; }

        public virtual float u_netz { get; set; }

        public virtual float i_motor { get; set; }

        public virtual float u_motor { get; set; }

        public virtual float p_zk { get; set; }

        public virtual float innentemp { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The labels are the property names, so renaming a property leaves the output unchanged
        /// unless its label is changed too; floats use the current culture's default formatting.
        /// </summary>
        public override string ToString()
        {
            return
                $"fehlercode: {fehlercode}\n" +
                $"time_stamp: {time_stamp}\n" +
                $"zusatzdaten: {zusatzdaten}\n" +
                $"igbt_temp: {igbt_temp}\n" +
                $"f_soll: {f_soll}\n" +
                $"f_mech_filter: {f_mech_filter}\n" +
                $"u_zk: {u_zk}\n" +
                $"u_netz: {u_netz}\n" +
                $"i_motor: {i_motor}\n" +
                $"u_motor: {u_motor}\n" +
                $"p_zk: {p_zk}\n" +
                $"innentemp: {innentemp}";
        }

        #endregion
    }
}
