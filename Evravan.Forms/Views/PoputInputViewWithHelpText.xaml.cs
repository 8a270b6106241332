/*
 * Builds a popup for entering one numeric parameter and checks each edit against the view model's
 * Minimum and Maximum. Focused text changes from Entry_NumedricInput feed two filtered streams. A
 * valid edit stores Result and pushes true into _validationSubject; an invalid edit pushes false.
 * The subject's single subscriber recolours Lbl_OK and swaps its tap command between the OK
 * command and OnClickIvalid. Every subscription and handler removal is added to _disposables, so
 * they end together on disposal.
 */
using Evravan.Core.Helpers;
using Evravan.Forms.Configs;
using Evravan.Forms.Helpers;
using Evravan.Forms.ViewModels.Models;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    /// <summary>
    /// Popup input view with help text.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupInputViewWithHelpText : PopupContainer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Evravan.Forms.Views.PopupInputViewWithHelpText"/> class.
        /// </summary>
        public PopupInputViewWithHelpText(BasePopupParameterViewModel parameterViewModel)
        {
            // The named controls (Entry_NumedricInput, Lbl_OK, Lbl_Min and the others) must exist
            // before the subscriptions below touch them.
            InitializeComponent();

            // With a localized headline of "Speed", a CurrentValue of 30 and a unit printing as
            // "Kmh", this gives "Speed 30 Kmh:".
            this.Title = Localization.Get(parameterViewModel.Headline) + " " + parameterViewModel.CurrentValue.ToString() + " " + parameterViewModel.PhysicalUnit.ToString() + ":";

            // For Minimum 10 and Maximum 50 this gives "help (10-50 Kmh)", or "help (10-50)" when
            // the unit is None.
            if (!(parameterViewModel.PhysicalUnit is Core.PhysicalUnit.None))
                this.HelpText = Localization.Get(parameterViewModel.ValidationHelpText) + " (" + parameterViewModel.Minimum.ToString() + "-" + parameterViewModel.Maximum.ToString() + " " + parameterViewModel.PhysicalUnit.ToString() + ")";
            else
                this.HelpText = Localization.Get(parameterViewModel.ValidationHelpText) + " (" + parameterViewModel.Minimum.ToString() + "-" + parameterViewModel.Maximum.ToString() + ")";

            // If the lookup yields null, ErrorText keeps its default of null.
            if (Localization.Get(parameterViewModel.ErrorMessage) != null)
                ErrorText = Localization.Get(parameterViewModel.ErrorMessage);

            // The subject must exist before HandleValidInput and HandleInvalidInput subscribe,
            // because both push results into it.
            _validationSubject = new System.Reactive.Subjects.Subject<bool>();
            // Subject delivers OnNext synchronously, so the OK label is updated before the pushing
            // method returns.
            _validationSubject.Subscribe(isValid =>
            {
                if (isValid)
                    SetValueIsValid();
                else
                    SetValueIsInvalid();
            })
            .WhenDisposedDo(() => _validationSubject.OnCompleted())
            .AddTo(_disposables);

            // HandleFocus has an empty body, so this call subscribes to nothing; only the handler
            // removal below is registered.
            HandleFocus(Entry_NumedricInput.FocusAsObservable());
            Disposable.Create(() => Entry_NumedricInput.RemoveFocusHandler())
                .AddTo(_disposables);

            // WithLatestFrom drops text changes until the focus stream has emitted at least once,
            // and isFocused is not read. For Minimum 10 and Maximum 50, the text "25" gives true;
            // "60" and "abc" give false. Both bounds are inclusive.
            HandleValidInput(Entry_NumedricInput.TextChangedWhenFocusedAsObservable()
                .WithLatestFrom(
                    Entry_NumedricInput.FocusAsObservable(),
                    (nr, isFocused) => (isValid: double.TryParse(nr.NewTextValue, out double value) && value >= parameterViewModel.Minimum && value <= parameterViewModel.Maximum, e: nr)));
            Disposable.Create(() => Entry_NumedricInput.RemoveTextChangedWhenFocusedHandler())
                .AddTo(_disposables);

            // This computes the negation of the same test, so exactly one of the two handlers acts
            // on each edit: "abc" yields isInvalid true here.
            HandleInvalidInput(Entry_NumedricInput.TextChangedWhenFocusedAsObservable()
                .WithLatestFrom(
                    Entry_NumedricInput.FocusAsObservable(),
                    (nr, isFocused) => (isInvalid: !(double.TryParse(nr.NewTextValue, out double value) && value >= parameterViewModel.Minimum && value <= parameterViewModel.Maximum), e: nr)));
            Disposable.Create(() => Entry_NumedricInput.RemoveTextChangedWhenFocusedHandler())
                .AddTo(_disposables);
        }

        /// <summary>
        /// Has an empty body and is not called in this class.
        /// </summary>
        private void HandleUnfocus(IObservable<bool> focusObservable) { }

        private void HandleFocus(IObservable<bool> focusObservable) { }

        /// <summary>
        /// Only tuples flagged valid reach SetValueWithPhyUnit. Parsing has already succeeded, so
        /// the conversion there gets a number.
        /// </summary>
        private void HandleValidInput(IObservable<(bool, TextChangedEventArgs)> textChangeWhenFocusedObservable)
        {
            textChangeWhenFocusedObservable
                .Where(a => a.Item1 == true)
                .Subscribe(a => SetValueWithPhyUnit())
                .AddTo(_disposables);
        }

        /// <summary>
        /// Item1 here is the isInvalid flag, so this passes only rejected edits through and reports
        /// them as false.
        /// </summary>
        private void HandleInvalidInput(IObservable<(bool, TextChangedEventArgs)> textChangeWhenFocusedObservable)
        {
            textChangeWhenFocusedObservable
                .Where(a => a.Item1 == true)
                .Subscribe(a => _validationSubject.OnNext(false))
                .AddTo(_disposables);
        }

        /// <summary>
        /// Sets value with corresponding phy unit.
        /// </summary>
        private void SetValueWithPhyUnit()
        {
            // The colour depends on the bounds shown in Lbl_Min and Lbl_Max, not on the view
            // model. Those labels must hold parseable numbers, or Convert.ToSingle throws.
            string color;
            float new_value = (Single)Convert.ToDouble(Entry_NumedricInput.Text);

            if (new_value > Convert.ToSingle(Lbl_Max.Text) || new_value < Convert.ToSingle(Lbl_Min.Text))
                color = (string)this.Resources[StyleKeys.EmptyTextColor];
            else
                color = (string)this.Resources[StyleKeys.EmptyWhiteColor];

            Lbl_OK.SetDynamicResource(Label.TextColorProperty, color);
            // Result holds the last accepted value as a float. Rejected edits leave it unchanged.
            Result = new_value;
            // Pushing true runs SetValueIsValid, which recomputes the colour and installs the OK
            // command.
            _validationSubject.OnNext(true);
        }

        /// <summary>
        /// Sets the value and the result of validation.
        /// </summary>
        private void SetResultAndValidation()
        {
            // Takes the value from Lbl_CurrValue instead of the entry, and copies Minimum and
            // Maximum into the bound labels before reporting the value as valid.
            float new_value = (Single)(Convert.ToDouble(this.Lbl_CurrValue.Text));
            this.Lbl_Min.Text = Convert.ToString(Minimum);
            this.Lbl_Max.Text = Convert.ToString(Maximum);
            Result = new_value;
            _validationSubject.OnNext(true);
        }

        private void SetValueIsValid()
        {
            string color;
            float new_value = (Single)Convert.ToDouble(Entry_NumedricInput.Text);

            if (new_value > Convert.ToSingle(Lbl_Max.Text) || new_value < Convert.ToSingle(Lbl_Min.Text))
                color = (string)this.Resources[StyleKeys.EmptyTextColor];
            else
                color = (string)this.Resources[StyleKeys.EmptyWhiteColor];

            // The OK command is read from OnClickOKProperty at each valid edit, so a command set
            // later is picked up on the next edit.
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Command = (ICommand)GetValue(OnClickOKProperty);
            // Clearing first keeps exactly one tap recognizer on Lbl_OK, replacing the
            // invalid-state one added by SetValueIsInvalid.
            Lbl_OK.GestureRecognizers.Clear();
            Lbl_OK.GestureRecognizers.Add(tapGestureRecognizer);

            Lbl_OK.SetDynamicResource(Label.TextColorProperty, color);
        }

        private void SetValueIsInvalid()
        {
            string color = (string)this.Resources[StyleKeys.EmptyTextColor];

            // Tapping OK while the input is invalid runs OnClickIvalid instead of the OK command.
            TapGestureRecognizer emptyView = new TapGestureRecognizer();
            emptyView.Command = OnClickIvalid;
            Lbl_OK.GestureRecognizers.Clear();
            Lbl_OK.GestureRecognizers.Add(emptyView);

            Lbl_OK.SetDynamicResource(Label.TextColorProperty, color); //set OK
        }

        /// <summary>
        /// Starts at 0 and is set only in this class.
        /// </summary>
        public float Result { get; private set; }

        public static readonly BindableProperty OnClickCancelProperty =
            BindableProperty.Create(propertyName: nameof(OnClickCancel), returnType: typeof(ICommand), declaringType: typeof(PopupInputViewWithHelpText), defaultValue: default(ICommand), propertyChanged: OnClickCancelPropertyChanged);
        /// <summary>
        /// Binds the cancel label's text once to "Popup_Cancel" and adds a recognizer for the new
        /// command. Existing recognizers are not cleared first.
        /// </summary>
        static void OnClickCancelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as PopupInputViewWithHelpText).Lbl_Cancel.SetBinding(Label.TextProperty, "Popup_Cancel", BindingMode.OneTime, new CurrentCultureConverter());
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Command = (ICommand)newValue;
            (bindable as PopupInputViewWithHelpText).Lbl_Cancel.GestureRecognizers.Add(tapGestureRecognizer);
        }
        /// <summary>
        /// Write-only, so the command can only be set from outside.
        /// </summary>
        public ICommand OnClickCancel { set { SetValue(OnClickCancelProperty, value); } }

        public static readonly BindableProperty OnClickOKProperty =
            BindableProperty.Create(propertyName: nameof(OnClickOK), returnType: typeof(ICommand), declaringType: typeof(PopupInputViewWithHelpText), defaultValue: default(ICommand), propertyChanged: OnClickOKPropertyChanged);
        /// <summary>
        /// Only the OK label's text is bound here; the command is attached later by
        /// SetValueIsValid.
        /// </summary>
        static void OnClickOKPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as PopupInputViewWithHelpText).Lbl_OK.SetBinding(Label.TextProperty, "Popup_OK", BindingMode.OneTime, new CurrentCultureConverter());
        }
        public ICommand OnClickOK { set { SetValue(OnClickOKProperty, value); } }

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(propertyName: nameof(Title), returnType: typeof(string), declaringType: typeof(PopupInputViewWithHelpText), defaultValue: default(string), propertyChanged: TitlePropertyChanged);
        /// <summary>
        /// The change callback does nothing; the value is only stored in the bindable property.
        /// </summary>
        static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue) { }
        public string Title { set { SetValue(TitleProperty, value); } }

        public static readonly BindableProperty HelpTextProperty =
            BindableProperty.Create(propertyName: nameof(HelpText), returnType: typeof(string), declaringType: typeof(PopupInputViewWithHelpText), defaultValue: default(string), propertyChanged: HelpTextPropertyChanged);
        static void HelpTextPropertyChanged(BindableObject bindable, object oldValue, object newValue) { }
        public string HelpText { set { SetValue(HelpTextProperty, value); } }

        public static readonly BindableProperty ErrorTextProperty =
            BindableProperty.Create(propertyName: nameof(ErrorText), returnType: typeof(string), declaringType: typeof(PopupInputViewWithHelpText), defaultValue: default(string), propertyChanged: ErrorTextPropertyChanged);
        static void ErrorTextPropertyChanged(BindableObject bindable, object oldValue, object newValue) { }
        public string ErrorText { set { SetValue(ErrorTextProperty, value); } }

        #region IDisposable Support
        /// <summary>
        /// Starts false and is not assigned elsewhere in this class.
        /// </summary>
        private bool disposed = false;

        public override void Dispose()
        {
            // Passes the negation of disposed to the Dispose(bool) overload, which is true while
            // the flag stays false.
            Dispose(!disposed);
        }
        #endregion
    }
}
