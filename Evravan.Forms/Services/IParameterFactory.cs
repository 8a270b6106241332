using Evravan.Forms.Models;
using Evravan.Forms.ViewModels.Models;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading.Tasks;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Creates a view model for a specific parameter.
    /// </summary>
    public interface IParameterFactory
    {
        /// <summary>
        /// Creates a view model for the given parameter.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        AbstractParameterViewModel CreateViewModel(Models.Parameter parameter);

        /// <summary>
        /// Popup variants edit the value in a dialog instead of inline.
        /// </summary>
        PopupParameterViewModel CreatePopupViewModel(Models.Parameter parameter);

        DropDownParameterViewModel CreateDropdownViewModel(Models.Parameter parameter);

        /// <summary>
        /// Uses the caller's item list instead of items derived from the parameter.
        /// </summary>
        CustomItemsDropDownParameterViewModel CreateCustomItemsDropDownParameterViewModel(Models.Parameter parameter,
            List<DropDownParameterItemViewModel> dropdownParameter);

        /// <summary>
        /// Writes through the supplied function instead of the standard parameter write. A true
        /// result from that function means the write succeeded.
        /// </summary>
        CustomPopupParameterViewModel CreateCustomPopupParameterViewModel(Models.Parameter parameter,
            Func<float, Paraset, Task<bool>> parameterSetFunction);
    }
}
