/*
 * Holds one error record as plain settable values: an error number, its ErrorType and a 64-bit bit
 * code.
 */
namespace Evravan.Forms.Models
{
    public class CurrentError
    {
        #region Constructor

        public CurrentError()
        {

        }

        /// <summary>
        /// Sets all three values at once; the parameterless constructor leaves them at zero and the
        /// default ErrorType.
        /// </summary>
        public CurrentError(uint errorNr, ErrorType errorType, ulong bitCode)
        {
            ErrorNr = errorNr;
            ErrorType = errorType;
            BitCode = bitCode;
        }

        #endregion

        #region Properties

        public virtual uint ErrorNr { get; set; }

        public virtual ErrorType ErrorType { get; set; }

        public virtual ulong BitCode { get; set; }

        #endregion
    }
}
