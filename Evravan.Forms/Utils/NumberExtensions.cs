using System;

namespace Evravan.Forms.Utils
{
    public static class NumberExtensions
    {
        public static decimal TruncateDecimalPlaces(this decimal val, int places)
        {
            if (places < 0)
            {
                throw new ArgumentException("places");
            }
            // Moves half a unit of the last place towards zero and rounds, e.g. 1.239 at 2 places:
            // 1.234 rounds to 1.23, and -1.239: -1.234 rounds to -1.23.
            return Math.Round(val - Math.Sign(val) * Convert.ToDecimal(0.5 / Math.Pow(10, places)), places, MidpointRounding.AwayFromZero);
        }

        public static double TruncateDoublePlaces(this double val, int places)
        {
            if (places < 0)
            {
                throw new ArgumentException("places");
            }

            // A value that already fits the places stays as it is, for example 1234.1 at 1 place.
            if (val == Math.Round(val, places))
            {
                return val;
            }
            
            // Math.Round here uses banker's rounding, unlike the decimal version above.
            return Math.Round(val - Math.Sign(val) * (0.5 / Math.Pow(10, places)), places);
        }
    }
}
