/*
 * Adds popup editing to the parameter base. Parsing, validation and culture conversion go to
 * IInputValidation, and the unit comes from IParameterHelperService. The help and error texts
 * switch to an address form when the parameter's unit starts with "ipv4". ActValue holds the
 * number on screen, and setting it also raises a change for Value so the unit-suffixed text
 * refreshes. ItemTapped has no default value and is set by subclasses.
 */
using System;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Services;

namespace Evravan.Forms.ViewModels.Models
{
    public abstract class BasePopupParameterViewModel : AbstractParameterViewModel
    {
        private readonly IInputValidation _inputValidation;
        private readonly IParameterHelperService _parameterHelperService;

        protected BasePopupParameterViewModel(Parameter parameter, ILanguageService languageService, IInputValidation inputValidation, IExpertModeStatefulService expertModeStatefulService, IParameterHelperService parameterHelperService) : base(parameter, languageService, expertModeStatefulService)
        {
            _inputValidation = inputValidation;
            _parameterHelperService = parameterHelperService;
        }

        public float ParseAndValidate(string s)
        {
            return _inputValidation.ParseAndValidate(Parameter, s);
        }

        public bool ContainsInvalidChar(string s)
        {
            return _inputValidation.ContainsInvalidChars(s);
        }

        public string TransformToCultureDependent(string s)
        {
            return _inputValidation.TransformToCultureDependent(s);
        }

        public string Helptext
        {
            get
            {
                // IPv4 parameters show the full address range with an empty unit. Other parameters
                // show their limits, and the unit is added only when PhyUnit is non-empty. Note
                // that this check reads Parameter.PhyUnit, while the unit shown comes from the
                // helper service.
                if (Parameter.PhyUnit.StartsWith("ipv4" ))
                    return LanguageService.GetUI("Popup_HelpText_Braking", "0.0.0.0", "255.255.255.255", "");
                else
                    return String.IsNullOrEmpty(PhyUnit) ? LanguageService.GetUI("Popup_HelpText_Braking", Parameter.LimitLo, Parameter.LimitHi, "") : LanguageService.GetUI("Popup_HelpText_Braking", Parameter.LimitLo, Parameter.LimitHi, PhyUnit);
            }
        }

        public string ErrorText
        {
            get {
                if (Parameter.PhyUnit.StartsWith("ipv4"))
                    return LanguageService.GetUI("Popup_Error_ipv4");
                else
                    return LanguageService.GetUI("Popup_Error_Invalid");
            }
        }

        private float _actValue;
        public float ActValue
        {
            get => _actValue;
            set
            {
                SetProperty(ref _actValue, value);
                // Value is computed from ActValue and has no setter, so its change notification
                // has to be raised here or bound views would keep the old text.
                RaisePropertyChanged(nameof(Value));
            }
        }

        public string PhyUnit { get => _parameterHelperService.GetPhyUnit(Parameter);
        }

        public virtual string Value
        {
            // For example, ActValue 12.5 with unit "V" gives "12.5 V". The interpolation formats
            // the float with the current culture.
            get => String.IsNullOrEmpty(PhyUnit) ? $"{ActValue}" : $"{ActValue} {PhyUnit}";
        }

        public virtual string ValueWithoutPhyUnit
        {
            get => $"{ActValue}";
        }

        public System.Windows.Input.ICommand ItemTapped { get; set; }
    }
}
