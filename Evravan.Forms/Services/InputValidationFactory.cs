using Evravan.Forms.Models;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Creates the validation for a parameter's input popup.
    /// </summary>
    public class InputValidationFactory : IInputValidationFactory
    {
        /// <inheritdoc />
        public IInputValidation Create(Parameter parameter)
        {
            return new InputValidation(parameter);
        }
    }
}
