using System;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Thrown by <see cref="IInputValidation.ParseAndValidate"/> when the input is refused. One of
    /// the flags tells why.
    /// </summary>
    public class InputException : Exception
    {
        /// <summary>
        /// The text is no number (for an ipv4 unit: no IPv4 address).
        /// </summary>
        public bool IsEMT { get; }

        /// <summary>
        /// The value is above the parameter's LimitHi.
        /// </summary>
        public bool IsTooValueTooHigh { get; }

        /// <summary>
        /// The value is below the parameter's LimitLo.
        /// </summary>
        public bool IsValueTooLow { get; }

        public InputException(string message, bool isEmt = false, bool isTooValueTooHigh = false, bool isValueTooLow = false)
            : base(message)
        {
            IsEMT = isEmt;
            IsTooValueTooHigh = isTooValueTooHigh;
            IsValueTooLow = isValueTooLow;
        }
    }
}
