/*
 * A popup that lets the user edit one numeric parameter, showing the value with its physical unit
 * while the entry is unfocused and as a bare number while it is being edited. The constructor
 * copies the title, help text, error text and current value from the view model, then builds Rx
 * streams over the entry's focus and text-change events. While the entry has focus, each text
 * change is checked with the view model's invalid-character test: rejected edits restore the
 * previous text, and accepted ones are stored, parsed and validated to update Result and the OK
 * button. Every subscription is collected in one CompositeDisposable and released in Dispose.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Evravan.Forms.Utils;
using Evravan.Forms.ViewModels.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    public partial class PopupInputViewWithHelpText : PopupContainer
    {
        /// <summary>
        /// Starts as the view model's ActValue and is overwritten only when ParseAndValidate
        /// succeeds, so an invalid edit leaves the last valid number here.
        /// </summary>
        public float Result { get; private set; }

        private readonly BasePopupParameterViewModel _parameterViewModel;

        /// <summary>
        /// Like the other bindable properties below, this forwards each new value to a control from
        /// the XAML through its propertyChanged callback, so that control must already exist when
        /// the value is set.
        /// </summary>
        public static readonly BindableProperty OnClickCancelProperty = BindableProperty.Create(
            nameof(OnClickCancel),
            typeof(ICommand),
            typeof(PopupInputViewWithHelpText),
            propertyChanged: OnClickCancelPropertyChanged);

        public ICommand OnClickCancel
        {
            get => (ICommand)GetValue(OnClickCancelProperty);
            set => SetValue(OnClickCancelProperty, value);
        }

        private static void OnClickCancelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popup = (PopupInputViewWithHelpText)bindable;
            popup.CancelButton.Command = (ICommand)newValue;
        }

        public static readonly BindableProperty OnClickOKProperty = BindableProperty.Create(
            nameof(OnClickOK),
            typeof(ICommand),
            typeof(PopupInputViewWithHelpText),
            propertyChanged: OnClickOKPropertyChanged);

        public ICommand OnClickOK
        {
            get => (ICommand)GetValue(OnClickOKProperty);
            set => SetValue(OnClickOKProperty, value);
        }

        private static void OnClickOKPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popup = (PopupInputViewWithHelpText)bindable;
            popup.OKButton.Command = (ICommand)newValue;
        }

        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            nameof(Title),
            typeof(string),
            typeof(PopupInputViewWithHelpText),
            propertyChanged: TitlePropertyChanged);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popup = (PopupInputViewWithHelpText)bindable;
            popup.PopupTitle.Text = (string)newValue;
        }

        public static readonly BindableProperty HelpTextProperty = BindableProperty.Create(
            nameof(HelpText),
            typeof(string),
            typeof(PopupInputViewWithHelpText),
            propertyChanged: HelpTextPropertyChanged);

        public string HelpText
        {
            get => (string)GetValue(HelpTextProperty);
            set => SetValue(HelpTextProperty, value);
        }

        private static void HelpTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popup = (PopupInputViewWithHelpText)bindable;
            popup.PopupHelpText.Text = (string)newValue;
        }

        /// <summary>
        /// Only the label's text is set here; whether the label is visible is switched separately
        /// by SetValueIsValid and SetValueIsInvalid.
        /// </summary>
        public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(
            nameof(ErrorText),
            typeof(string),
            typeof(PopupInputViewWithHelpText),
            propertyChanged: ErrorTextPropertyChanged);

        public string ErrorText
        {
            get => (string)GetValue(ErrorTextProperty);
            set => SetValue(ErrorTextProperty, value);
        }

        private static void ErrorTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var popup = (PopupInputViewWithHelpText)bindable;
            popup.InvalidValueLabel.Text = (string)newValue;
        }

        public PopupInputViewWithHelpText(BasePopupParameterViewModel parameterViewModel)
        {
            _parameterViewModel = parameterViewModel;
            // Must run before the property assignments below, because their changed callbacks
            // write to PopupTitle, PopupHelpText and InvalidValueLabel.
            InitializeComponent();
            Title = parameterViewModel.Title;
            HelpText = parameterViewModel.Helptext;
            Result = parameterViewModel.ActValue;
            ErrorText = parameterViewModel.ErrorText;
            // The bare value is kept separately from the entry text; with a bare value of "12.5"
            // and a PhyUnit of "V", SetValueWithPhyUnit shows "12.5 V".
            _inputWithoutPhyUnit = parameterViewModel.ValueWithoutPhyUnit;
            SetValueWithPhyUnit();

            var textChangedEvent = Observable
                .FromEventPattern<EventHandler<TextChangedEventArgs>, TextChangedEventArgs>(
                    x => PopupEntry.TextChanged += x,
                    x => PopupEntry.TextChanged -= x)
                .Select(x => x.EventArgs);

            // Focused events become true and Unfocused events become false in a single stream,
            // which HandleFocus and HandleUnfocus each filter for their own case.
            var focusEvent = Observable
                .Merge(
                    Observable
                        .FromEventPattern<EventHandler<FocusEventArgs>, FocusEventArgs>(
                            x => PopupEntry.Focused += x,
                            x => PopupEntry.Focused -= x)
                        .Select(x => x.EventArgs.IsFocused),
                    Observable
                        .FromEventPattern<EventHandler<FocusEventArgs>, FocusEventArgs>(
                            x => PopupEntry.Unfocused += x,
                            x => PopupEntry.Unfocused -= x)
                        .Select(x => x.EventArgs.IsFocused)
                );

            // The IsFocused filter drops text changes made while the entry is unfocused, such as
            // SetValueWithPhyUnit appending the unit after focus is lost, so the unit suffix never
            // reaches the parser.
            var textChangeWhenFocusedEvent = textChangedEvent
                .Where(newAndOldValue => PopupEntry.IsFocused)
                .Select(newAndOldValue => (
                    isContainsInvalidChar: _parameterViewModel.ContainsInvalidChar(newAndOldValue.NewTextValue),
                    newAndOldValue));
            
            // The invalid and valid handlers subscribe separately to the same stream, so
            // ContainsInvalidChar is evaluated once per handler for each text change.
            HandleFocus(focusEvent);
            HandleUnfocus(focusEvent);
            HandleInvalidInput(textChangeWhenFocusedEvent);
            HandleValidInput(textChangeWhenFocusedEvent);

        }

        private void HandleUnfocus(IObservable<bool> focusObservable)
        {
            focusObservable
                .WhereIsFalse()
                .Subscribe(_ =>
                {
                    SetValueWithPhyUnit();
                })
                .DisposeWith(_subscriptionDisposables);
        }

        private void HandleFocus(IObservable<bool> focusObservable)
        {
            focusObservable
                .WhereIsTrue()
                .Subscribe(_ =>
                {
                    // Replaces the unit-suffixed text with the stored bare value, so the user
                    // edits only the number; this assignment happens while focused and therefore
                    // also passes through the valid-input path.
                    PopupEntry.Text = _inputWithoutPhyUnit;
                })
                .DisposeWith(_subscriptionDisposables);
        }

        private void HandleValidInput(
            IObservable<(bool isContainsInvalidChar, TextChangedEventArgs eventArgs)>
                textChangeWhenFocusedObservable)
        {
            textChangeWhenFocusedObservable
                .Where(data => !data.isContainsInvalidChar)
                .Select(data => data.eventArgs.NewTextValue)
                .Select(_parameterViewModel.TransformToCultureDependent)
                .Subscribe(newValue =>
                {
                    // An empty entry is stored as "0", so clearing the field validates as zero
                    // while the entry itself still shows nothing.
                    _inputWithoutPhyUnit = string.IsNullOrEmpty(newValue) ? "0" : newValue;
                    SetResultAndValidation();
                })
                .DisposeWith(_subscriptionDisposables);
        }

        private void HandleInvalidInput(
            IObservable<(bool isContainsInvalidChar, TextChangedEventArgs eventArgs)>
                textChangeWhenFocusedObservable)
        {
            textChangeWhenFocusedObservable
                .Where(data => data.isContainsInvalidChar)
                .Select(data => data.eventArgs.OldTextValue)
                .Subscribe(oldValue => PopupEntry.Text = oldValue)
                .DisposeWith(_subscriptionDisposables);
        }

        private void SetValueWithPhyUnit()
        {
            PopupEntry.Text = _inputWithoutPhyUnit + " " + _parameterViewModel.PhyUnit;
        }

        private string _inputWithoutPhyUnit;

        /// <summary>
        /// Holds all four subscriptions made in the constructor; disposing it detaches their event
        /// handlers from PopupEntry.
        /// </summary>
        private readonly CompositeDisposable _subscriptionDisposables = new CompositeDisposable();

        /// <summary>
        /// ParseAndValidate reports a bad value by throwing, and any exception marks the input
        /// invalid, which disables OK and shows the error label without changing Result.
        /// </summary>
        private void SetResultAndValidation()
        {
            try
            {
                Result = _parameterViewModel.ParseAndValidate(_inputWithoutPhyUnit);
                SetValueIsValid();
            }
            catch (Exception)
            {
                SetValueIsInvalid();
            }
        }

        private void SetValueIsValid()
        {
            OKButton.IsEnabled = true;
            InvalidValueLabel.IsVisible = false;
        }

        private void SetValueIsInvalid()
        {
            OKButton.IsEnabled = false;
            InvalidValueLabel.IsVisible = true;
        }

        public override void Dispose()
        {
            base.Dispose();
            // The subscriptions are disposed before Unfocus is called, so the resulting Unfocused
            // event no longer reaches HandleUnfocus and the entry text is not rewritten with the
            // unit.
            _subscriptionDisposables.Dispose();
            PopupEntry.Unfocus();
        }
    }
}
