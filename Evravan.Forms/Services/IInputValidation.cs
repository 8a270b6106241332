using Evravan.Forms.Models;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Validator class for inputs.
    /// </summary>
    public interface IInputValidation
    {
        /// <summary>
        /// Parses the string and validates the inside.
        /// Threw <see cref="InputException.IsNotParseable"/> when user enter no parseable string.
        /// Throws <see cref="InputException.IsValueTooHigh"/> or <see cref="InputException.IsValueTooLow"/> when the value is out of range.
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        float ParseAndValidate(Parameter parameter, string s);

        /// <summary>
        /// Tests if a string contains invalid chars.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        bool ContainsInvalidChars(string s);

        /// <summary>
        /// Transforms a string to the culture dependent.
        /// Removes thousand separators.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        string TransformToCultureDependent(string s);
    }
}
