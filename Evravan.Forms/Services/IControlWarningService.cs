using System.Threading.Tasks;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Asks for confirmation once before motor control. Reset makes the warning appear again.
    /// </summary>
    public interface IControlWarningService
    {
        /// <summary>
        /// Showns the warning to the user if this is not already done before.
        /// </summary>
        /// <returns>Returns true if user agrees.</returns>
        Task<bool> CheckWarning();

        /// <summary>
        /// Reset assertion.
        /// </summary>
        void Reset();
    }
}
