using Evravan.Forms.Models;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Factory for creating input validation objects.
    /// </summary>
    public interface IInputValidationFactory
    {
        /// <summary>
        /// Creates a new input validation object based on a parameter.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        IInputValidation Create(Parameter parameter);
    }
}
