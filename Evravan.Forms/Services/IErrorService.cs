/*
 * Builds ErrorItemModel lists for display from error history and from current and latched errors,
 * and gives an error's name from its number. One CreateActErrors overload also takes the history
 * list.
 */
using System.Collections.Generic;
using Evravan.Forms.Models;
using Evravan.Forms.ViewModels.Models;

namespace Evravan.Forms.Services
{
    public interface IErrorService
    {
        string GetName(uint errorNr);

        IEnumerable<ErrorItemModel> CreateHistoryErrors(IList<ErrorInfo> histErrors);

        IEnumerable<ErrorItemModel> CreateActErrors(IList<ErrorInfo> histErrors,
            IList<CurrentError> actErrors, IList<CurrentError> letchErrors);

        IEnumerable<ErrorItemModel> CreateActErrors(IList<CurrentError> actErrors, IList<CurrentError> latchErrors);
    }
}
