using System.Collections.Generic;
using System.Linq;
using Evravan.Forms.Models;
using Evravan.Forms.ViewModels.Models;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Builds the error page's list items. Error names are device texts keyed "error_&lt;nr&gt;",
    /// e.g. "error_5" for error 5.
    /// </summary>
    public class ErrorService : IErrorService
    {
        private readonly ILanguageService _languageService;

        public ErrorService(ILanguageService languageService)
        {
            _languageService = languageService;
        }

        public string GetName(uint errorNr)
        {
            return _languageService.GetProtocol($"error_{errorNr}");
        }

        /// <summary>
        /// One item per history entry, in the given order.
        /// </summary>
        public IEnumerable<ErrorItemModel> CreateHistoryErrors(IList<ErrorInfo> histErrors)
        {
            return histErrors.Select(error => new ErrorItemModel
            {
                Number = error.fehlercode,
                Name = GetName(error.fehlercode),
                Error = error,
                Timestamp = error.time_stamp
            });
        }

        /// <summary>
        /// Active errors first (IsAct), then latched errors that are no longer active. An error
        /// that is both active and latched is listed once, as active. Each item carries the first
        /// history entry with its number, which is the latest because the history comes newest
        /// first.
        /// </summary>
        public IEnumerable<ErrorItemModel> CreateActErrors(IList<ErrorInfo> histErrors,
            IList<CurrentError> actErrors, IList<CurrentError> letchErrors)
        {
            var latchedOnly = letchErrors.Where(latched =>
                !actErrors.Any(act => act.ErrorNr == latched.ErrorNr && act.ErrorType == latched.ErrorType));

            return actErrors.Select(error => CreateItem(error, true, histErrors))
                .Concat(latchedOnly.Select(error => CreateItem(error, false, histErrors)));
        }

        /// <summary>
        /// Same items without history, so Error is null and Timestamp 0.
        /// </summary>
        public IEnumerable<ErrorItemModel> CreateActErrors(IList<CurrentError> actErrors, IList<CurrentError> latchErrors)
        {
            return CreateActErrors(new List<ErrorInfo>(), actErrors, latchErrors);
        }

        private ErrorItemModel CreateItem(CurrentError error, bool isAct, IList<ErrorInfo> histErrors)
        {
            var latest = histErrors.FirstOrDefault(info => info.fehlercode == error.ErrorNr);
            return new ErrorItemModel
            {
                Number = error.ErrorNr,
                Name = GetName(error.ErrorNr),
                IsAct = isAct,
                Error = latest,
                Timestamp = latest?.time_stamp ?? 0
            };
        }
    }
}
