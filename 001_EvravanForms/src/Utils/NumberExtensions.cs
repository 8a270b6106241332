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
            // Subtracts half a unit of the last place and rounds, e.g. 1.239 at 2 places: 1.234
            // rounds to 1.23. A value that already fits the places comes out one step lower, e.g.
            // 1.23 gives 1.22.
            return Math.Round(val - Convert.ToDecimal(0.5 / Math.Pow(10, places)), places, MidpointRounding.AwayFromZero);
        }

        public static double TruncateDoublePlaces(this double val, int places)
        {
            if (places < 0)
            {
                throw new ArgumentException("places");
            }

            // special case for  example 1234.1
            if (val == Math.Round(val, 1))
            {
                return val;
            }
            
            // Math.Round here uses banker's rounding, unlike the decimal version above.
            return Math.Round(val - (0.5 / Math.Pow(10, places)), places);
        }
    }
}
