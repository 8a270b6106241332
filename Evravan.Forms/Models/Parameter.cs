/*
 * Packs and unpacks one 60-byte parameter record. The record holds a bit-packed header (index,
 * group, controller select, password levels, status and group index), three fixed-width ASCII name
 * fields, and four floats for limits and values. The byte constructor and ToBytes mirror each
 * other field for field, so an in-range record read and written back keeps its layout. GroupNumber
 * folds the controller select into the group, and ParameterNumber formats that number with the
 * three-digit group index.
 */
using System;
using System.Text;

namespace Evravan.Forms.Models
{
    /// <summary>
    /// Parameter-Struktur
    /// Quelle: PCS-Help S.166ff
    /// </summary>
    public class Parameter
    {
        /// <summary>
        /// Parameter-Index/EEPROM-Addresse
        /// </summary>
        public virtual ushort Index { get; set; }

        /// <summary>
        /// Parametergruppe
        /// </summary>
        public virtual ushort Group { get; set; }

        /// <summary>
        /// Controllerauswahl
        /// innerhalb der Gruppe
        /// </summary>
        public virtual ushort Ucsel { get; set; }

        /// <summary>
        /// Passwortlevel Read
        /// </summary>
        public virtual byte PwlRd { get; set; }

        /// <summary>
        /// Passwortlevel Write
        /// </summary>
        public virtual byte PwlWr { get; set; }

        /// <summary>
        /// Übernahmestatus des Parameters
        /// siehe Evravan.Forms.Helper.ParameterStatus
        /// </summary>
        public virtual byte Status { get; set; }

        /// <summary>
        /// Index des Parameters innerhalb der Gruppe
        /// 0-999;
        /// z.B. "13.000 LE - 1: Analog In-1: 0 V"
        /// hat den Gruppenindex 0 und ist Parameter13
        /// </summary>
        public virtual byte GroupIndex { get; set; }

        /// <summary>
        /// Parameter-Benennung im Terminal1.Host-Rep
        /// für DE (max. 16 char)
        /// </summary>
        public virtual string DefName { get; set; }

        /// <summary>
        /// Alternativ-Namen
        /// Offizelle benennung ENG (max. 16 char)
        /// </summary>
        public virtual string UsrName { get; set; }

        /// <summary>
        /// Physikalische Einheit (max. 6 char)
        /// </summary>
        public virtual string PhyUnit { get; set; }

        /// <summary>
        /// untere Wertgrenze
        /// </summary>
        public virtual float LimitLo { get; set; }

        /// <summary>
        /// obere Wertgrenze
        /// </summary>
        public virtual float LimitHi { get; set; }

        /// <summary>
        /// Wert 2 (Default)
        /// </summary>
        public virtual float ValueDef { get; set; }

        /// <summary>
        /// Wert 1 (Aktuell)
        /// </summary>
        public virtual float ValueAct { get; set; }

        /// <summary>
        /// Eindeutige Gruppen-ID
        /// </summary>
        public virtual int GroupNumber
        {
            // Ucsel is 0 or 1 when decoded, so group numbers run from 0 to 63; e.g. Group 5 with
            // Ucsel 1 gives 37.
            get { return Group + (Ucsel * 32); }
        }

        /// <summary>
        /// Eindeutige Parameter-ID
        /// </summary>
        public virtual string ParameterNumber
        {
            // Same group number as GroupNumber, then GroupIndex padded to three digits: group 37
            // with index 13 gives "37.013".
            get { return string.Format("{0}.{1:000}", Group + (Ucsel * 32), GroupIndex); }
        }

        public Parameter()
        { }

        public Parameter(byte[] data, int startIndex = 0)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // All 60 bytes from startIndex are required; a short buffer is rejected before any
            // field is read.
            if (data.Length - startIndex < 60)
            {
                throw new ArgumentOutOfRangeException("data");
            }

            // Index is 10 bits: byte 0 is the low part and the low two bits of byte 1 are the high
            // part, joined in machine byte order as ToBytes splits them. Byte 1 also holds Group
            // in bits 2 to 6 and Ucsel in bit 7; e.g. 0x95 gives high index bits 1 (adding 256),
            // Group 5 and Ucsel 1.
            Index = BitConverter.ToUInt16(new byte[] { data[startIndex], (byte)(data[startIndex + 1] & 0x03) }, 0);
            Group = BitConverter.ToUInt16(new byte[] { (byte)((data[startIndex + 1] & 0x7c) >> 2), 0x00 }, 0);
            Ucsel = BitConverter.ToUInt16(new byte[] { (byte)((data[startIndex + 1] & 0x80) >> 7), 0x00 }, 0);

            // Byte 2 packs PwlRd in bits 0 to 2, PwlWr in bits 3 to 5 and Status in bits 6 and 7;
            // e.g. 0x5A gives 2, 3 and 1.
            PwlRd = Convert.ToByte(data[startIndex + 2] & 0x07);
            PwlWr = Convert.ToByte((data[startIndex + 2] & 0x38) >> 3);
            Status = (byte)((data[startIndex + 2] & 0xc0) >> 6);

            GroupIndex = data[startIndex + 3];

            // Fixed-width ASCII fields at offsets 4, 20 and 36; NUL padding stays in the strings
            // and nothing is trimmed.
            DefName = Encoding.ASCII.GetString(data, startIndex + 4, 16);
            UsrName = Encoding.ASCII.GetString(data, startIndex + 20, 16);
            PhyUnit = Encoding.ASCII.GetString(data, startIndex + 36, 8);

            // Floats in machine byte order at offsets 44, 48, 52 and 56, ending exactly at byte
            // 60.
            LimitLo = BitConverter.ToSingle(data, startIndex + 44);
            LimitHi = BitConverter.ToSingle(data, startIndex + 48);
            ValueDef = BitConverter.ToSingle(data, startIndex + 52);
            ValueAct = BitConverter.ToSingle(data, startIndex + 56);
        }

        public virtual byte[] ToBytes()
        {
            // Starts zeroed, so several fields can be OR-ed into the shared bytes 1 and 2 without
            // clearing first.
            var ret = new byte[60];

            var b = BitConverter.GetBytes(Index);
            ret[0] |= b[0];
            ret[1] |= Convert.ToByte(b[1] & 3);

            // Each field is masked to its bit width before shifting, so a wider value loses its
            // high bits instead of spilling into its neighbours; e.g. Group 33 is written as 1.
            ret[1] |= Convert.ToByte((BitConverter.GetBytes(Group)[0] & 0x1f) << 2);
            ret[1] |= Convert.ToByte((BitConverter.GetBytes(Ucsel)[0] & 0x01) << 7);
            ret[2] |= Convert.ToByte(BitConverter.GetBytes((short)PwlRd)[0] & 0x07);
            ret[2] |= Convert.ToByte((BitConverter.GetBytes((short)PwlWr)[0] & 0x07) << 3);
            ret[2] |= Convert.ToByte((BitConverter.GetBytes((short)Status)[0] & 3) << 6);

            ret[3] |= GroupIndex;

            // Names are NUL-padded to their full width; the ASCII encoding writes characters
            // outside ASCII as '?'.
            Encoding.ASCII.GetBytes(FillString(DefName, 16), 0, 16, ret, 4);
            Encoding.ASCII.GetBytes(FillString(UsrName, 16), 0, 16, ret, 20);
            Encoding.ASCII.GetBytes(FillString(PhyUnit, 8), 0, 8, ret, 36);

            Array.Copy(BitConverter.GetBytes(LimitLo), 0, ret, 44, 4);
            Array.Copy(BitConverter.GetBytes(LimitHi), 0, ret, 48, 4);
            Array.Copy(BitConverter.GetBytes(ValueDef), 0, ret, 52, 4);
            Array.Copy(BitConverter.GetBytes(ValueAct), 0, ret, 56, 4);

            return ret;
        }

        /// <summary>
        /// Needs a non-null value no longer than length: a longer value makes the padding count
        /// negative, and the string constructor then throws.
        /// </summary>
        private static string FillString(string val, int length)
        {
            return val + new string('\0', length - val.Length);
        }

        public override string ToString()
        {
            return ParameterNumber + "\t" +
                   $"EEPROM Adresse: {Index}\t" +
                   $"Gruppe: {Group}\t" +
                   $"Pwd Lvl Rd: {PwlRd}\t" +
                   $"Pwd Lvl Wr: {PwlWr}\t" +
                   $"Controllerauswahl: {Ucsel}\t" +
                   $"Übernamestatus des Parm: {Status}\t" +
                   $"Gruppenindex: {GroupIndex}\t" +
                   "Name Deutsch: " + DefName + "\t" +
                   "Name Englisch: " + UsrName + "\t" +
                   "Einheit: " + PhyUnit + "\t" +
                   $"Wertebereich von: {LimitLo}\t" +
                   $"Wertebereich bis: {LimitHi}\t" +
                   $"Wert 2: {ValueDef}\t" +
                   $"Wert 1: {ValueAct}";
        }
    }
}
