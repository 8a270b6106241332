/*
 * IsTruthy is true only for a value of true, and IsFalsy is its negation, so null counts as falsy.
 */
namespace Evravan.Forms.Utils
{
    public static class ValueTypeExtensions
    {
        public static bool IsTruthy(this bool? v)
        {
            return v.HasValue && v.Value;
        }

        public static bool IsFalsy(this bool? v)
        {
            return !v.IsTruthy();
        }
    }
}
