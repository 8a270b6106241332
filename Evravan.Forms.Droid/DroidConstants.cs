using Android.Content;

namespace Evravan.Forms.Droid
{
    /// <summary>
    /// Has to be implemented in platform to receive the execution context
    /// </summary>
    /// <seealso cref="Evravan.Forms.IConstants" />
    public class DroidConstants : CoreConstants
    {
        /// <summary>
        /// Adds nothing to CoreConstants; it exists so the platform can register a constants type.
        /// </summary>
        public DroidConstants()
            : base()
        {
        }
    }
}
