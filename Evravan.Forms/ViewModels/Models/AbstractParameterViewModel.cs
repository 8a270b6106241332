/*
 * Base for view models that bind one Parameter to the UI. The constructor stores the parameter and
 * two services, builds Name and Title once, and copies the limits into bindable properties.
 * Subclasses may later replace Parameter, but Name, Title and the limits keep the values computed
 * from the constructor's parameter. CanEdit and CanShow ask the expert-mode service again on every
 * read.
 */
using System;
using Evravan.Forms.Models;
using Evravan.Forms.Services;
using Prism.Mvvm;

namespace Evravan.Forms.ViewModels.Models
{
    public abstract class AbstractParameterViewModel : BindableBase, IDisposable
    {
        protected readonly ILanguageService LanguageService;
        protected readonly IExpertModeStatefulService ExpertModeStatefulService;
        /// <summary>
        /// Value titles that equal this text are treated as having no defined text and are replaced
        /// with an "undefined" label.
        /// </summary>
        public const string NoValueSymbol = "\\-";

        public Parameter Parameter { get; protected set; }

        protected AbstractParameterViewModel(Parameter parameter, ILanguageService languageService, IExpertModeStatefulService expertModeStatefulService)
        {
            Parameter = parameter;
            LanguageService = languageService;
            ExpertModeStatefulService = expertModeStatefulService;

            Name = LanguageService.GetParamterName(Parameter);
            // The title joins number and name with one space, so number "12" and name "Speed" give
            // "12 Speed".
            Title =  Number + " " + Name;

            LimitHi = parameter.LimitHi;
            LimitLo = parameter.LimitLo;
        }

        public string Number => Parameter.ParameterNumber;
        public string Name { get; }

        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private float _limitLo;
        public float LimitLo
        {
            get => _limitLo;
            set => SetProperty(ref _limitLo, value);
        }

        private float _limitHi;
        public float LimitHi
        {
            get => _limitHi;
            set => SetProperty(ref _limitHi, value);
        }

        /// <summary>
        /// Both return false when Parameter is null, without calling the service.
        /// </summary>
        public bool CanEdit => Parameter != null && ExpertModeStatefulService.CanEditParameter(Parameter);
        public bool CanShow => Parameter != null && ExpertModeStatefulService.CanShowParameter(Parameter);

        public virtual void Dispose()
        {
        }
    }
}
