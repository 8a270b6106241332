/*
 * Creates parameter view models, choosing a dropdown or a popup editor and refusing parameters the
 * helper service marks as censored. Each creator resolves its remaining collaborators from the IoC
 * container at call time and builds a fresh input validator for each popup parameter.
 */
using Evravan.Forms.Models;
using Evravan.Forms.ViewModels.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evravan.Forms.Services
{
    public class ParameterFactory : IParameterFactory
    {
        private readonly IParameterHelperService _parameterHelperService;
        private readonly IInputValidationFactory _inputValidationFactory;

        public ParameterFactory(IParameterHelperService parameterHelperService, IInputValidationFactory inputValidationFactory)
        {
            _parameterHelperService = parameterHelperService;
            _inputValidationFactory = inputValidationFactory;
        }

        /// <summary>
        /// The choice rests only on the parameter index being in the helper's dropdown list; every
        /// other index gets a popup editor, and both paths run the censored check.
        /// </summary>
        public AbstractParameterViewModel CreateViewModel(Parameter parameter)
        {
            if (_parameterHelperService.IsDropDownParameter(parameter.Index)) return CreateDropdownViewModel(parameter);
            else return CreatePopupViewModel(parameter);
        }

        public PopupParameterViewModel CreatePopupViewModel(Parameter parameter)
        {
            // Censored indices throw AccessViolationException before anything is resolved, so
            // callers must expect an exception rather than a null result.
            if (_parameterHelperService.IsCensored(parameter.Index)) throw new AccessViolationException("Parameter can't be accessed!");
            // The popup view models receive the helper service from the container, while the
            // dropdown view model receives the instance injected into this factory.
            return new PopupParameterViewModel(
                parameter,
                IoC.Get<ILanguageService>(),
                IoC.Get<IPopupService>(),
                _inputValidationFactory.Create(parameter),
                IoC.Get<IToastService>(),
                IoC.Get<IDriveControlTwin>(),
                IoC.Get<IExpertModeStatefulService>(),
                IoC.Get<IParameterHelperService>()
            );
        }

        public DropDownParameterViewModel CreateDropdownViewModel(Parameter parameter)
        {
            if (_parameterHelperService.IsCensored(parameter.Index)) throw new AccessViolationException("Parameter can't be accessed!");
            return new DropDownParameterViewModel(
                parameter,
                IoC.Get<ILanguageService>(),
                IoC.Get<IDriveControlTwin>(),
                IoC.Get<IToastService>(),
                _parameterHelperService,
                IoC.Get<IExpertModeStatefulService>()
            );
        }

        /// <summary>
        /// Takes caller-supplied dropdown items instead of items derived from the parameter, and
        /// still refuses censored indices.
        /// </summary>
        public CustomItemsDropDownParameterViewModel CreateCustomItemsDropDownParameterViewModel(Parameter parameter, List<DropDownParameterItemViewModel> dropdownParameter)
        {
            if (_parameterHelperService.IsCensored(parameter.Index)) throw new AccessViolationException("Parameter can't be accessed!");
            return new CustomItemsDropDownParameterViewModel(
                parameter,
                dropdownParameter,
                IoC.Get<ILanguageService>(),
                IoC.Get<IDriveControlTwin>(),
                IoC.Get<IToastService>(),
                IoC.Get<IExpertModeStatefulService>()
            );
        }

        /// <summary>
        /// The supplied function receives the entered float and the target parameter set and
        /// reports success as a bool; it takes the place of the view model's default write path.
        /// </summary>
        public CustomPopupParameterViewModel CreateCustomPopupParameterViewModel(Parameter parameter, Func<float, Paraset, Task<bool>> parameterSetFunction)
        {
            if (_parameterHelperService.IsCensored(parameter.Index)) throw new AccessViolationException("Parameter can't be accessed!");
            return new CustomPopupParameterViewModel(
                parameter,
                parameterSetFunction,
                IoC.Get<ILanguageService>(),
                IoC.Get<IPopupService>(),
                _inputValidationFactory.Create(parameter),
                IoC.Get<IToastService>(),
                IoC.Get<IDriveControlTwin>(),
                IoC.Get<IExpertModeStatefulService>(),
                IoC.Get<IParameterHelperService>()
            );
        }
    }
}
