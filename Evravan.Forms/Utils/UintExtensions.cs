/*
 * Tests single bits of a uint, counting from zero. IsBitNSet checks the mask 1 << N, so 6 (binary
 * 110) makes IsBit1Set and IsBit2Set true and IsBit3Set false. The shift binds tighter than &, so
 * each expression means val & (1 << N). Methods exist for bits 1 through 9.
 */
namespace Evravan.Forms.Utils
{
    public static class UintExtensions
    {
        public static bool IsBit1Set(this uint val)
        {
            return (val & 1 << 1) != 0;
        }

        public static bool IsBit2Set(this uint val)
        {
            return (val & 1 << 2) != 0;
        }

        public static bool IsBit3Set(this uint val)
        {
            return (val & 1 << 3) != 0;
        }

        public static bool IsBit4Set(this uint val)
        {
            return (val & 1 << 4) != 0;
        }

        public static bool IsBit5Set(this uint val)
        {
            return (val & 1 << 5) != 0;
        }

        public static bool IsBit6Set(this uint val)
        {
            return (val & 1 << 6) != 0;
        }

        public static bool IsBit7Set(this uint val)
        {
            return (val & 1 << 7) != 0;
        }

        public static bool IsBit8Set(this uint val)
        {
            return (val & 1 << 8) != 0;
        }

        public static bool IsBit9Set(this uint val)
        {
            return (val & 1 << 9) != 0;
        }
    }
}
