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
        public bool IsNotParseable { get; }

        /// <summary>
        /// The value is above the parameter's LimitHi.
        /// </summary>
        public bool IsValueTooHigh { get; }

        /// <summary>
        /// The value is below the parameter's LimitLo.
        /// </summary>
        public bool IsValueTooLow { get; }

        public InputException(string message, bool isNotParseable = false, bool isValueTooHigh = false, bool isValueTooLow = false)
            : base(message)
        {
            IsNotParseable = isNotParseable;
            IsValueTooHigh = isValueTooHigh;
            IsValueTooLow = isValueTooLow;
        }
    }
}
