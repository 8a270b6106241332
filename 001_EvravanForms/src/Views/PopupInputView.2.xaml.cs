using Evravan.Core.Helpers;
using Prism.Commands;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupInputView : PopupContainer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Evravan.Forms.Views.PopupInputView" /> class.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <param name="fileEnding">File ending.</param>
        public PopupInputView(string fileName, string fileEnding)
        {
            InitializeComponent();
            Entry_FileNameInput.Text = fileName;
            _tbFileEnding.Text = fileEnding;
            _validationSubject = new System.Reactive.Subjects.Subject<bool>();
            // Every validation result is routed to the OK label state. When the subscription is
            // disposed, the subject is completed so that no further results reach the label.
            _validationSubject.Subscribe(isValid =>
            {
                if (isValid)
                    SetValueIsValid();
                else
                    SetValueIsInvalid();
            })
            .WhenDisposedDo(() => _validationSubject.OnCompleted())
            .AddTo(_disposables);

            // HandleFocus does nothing with the stream. The disposable detaches the focus handler
            // from the entry when the popup is disposed.
            HandleFocus(Entry_FileNameInput.FocusAsObservable());
            Disposable.Create(() => Entry_FileNameInput.RemoveFocusHandler())
                .AddTo(_disposables);

            // Validity is judged on the typed text plus the fixed ending, e.g. "log" + ".csv" is
            // checked as "log.csv". Only changes made while focused count, and WithLatestFrom
            // drops changes until the focus stream has emitted at least once.
            HandleValidInput(Entry_FileNameInput.TextChangedWhenFocusedAsObservable()
                .WithLatestFrom(
                    Entry_FileNameInput.FocusAsObservable(),
                    (nr, isFocused) => (isValid: CheckValidFileName((nr.NewTextValue + fileEnding)), e: nr)));
            // Detaches the text-changed-when-focused handler together with the popup's other
            // disposables.
            Disposable.Create(() => Entry_FileNameInput.RemoveTextChangedWhenFocusedHandler())
                .AddTo(_disposables);

            // This stream carries the inverted flag, so Item1 == true means the name is invalid.
            // Each change therefore passes exactly one of the two filters.
            HandleInvalidInput(Entry_FileNameInput.TextChangedWhenFocusedAsObservable()
                .WithLatestFrom(
                    Entry_FileNameInput.FocusAsObservable(),
                    (nr, isFocused) => (isInvalid: !CheckValidFileName((nr.NewTextValue + fileEnding)), e: nr)));
            Disposable.Create(() => Entry_FileNameInput.RemoveTextChangedWhenFocusedHandler())
                .AddTo(_disposables);
        }

        private void HandleUnfocus(IObservable<bool> focusObservable) { }

        private void HandleFocus(IObservable<bool> focusObservable) { }

        private void HandleValidInput(IObservable<(bool, TextChangedEventArgs)> textChangeWhenFocusedObservable)
        {
            // Item1 is the validity flag here. Only valid names reach SetValueWithComplFilename.
            textChangeWhenFocusedObservable
                .Where(a => a.Item1 == true)
                .Subscribe(a => SetValueWithComplFilename())
                .AddTo(_disposables);
        }

        private void HandleInvalidInput(IObservable<(bool, TextChangedEventArgs)> textChangeWhenFocusedObservable)
        {
            // Item1 here is the inverted flag from the second stream, so true means invalid and
            // the OK label is switched off.
            textChangeWhenFocusedObservable
                .Where(a => a.Item1 == true)
                .Subscribe(a => _validationSubject.OnNext(false))
                .AddTo(_disposables);
        }

        /// <summary>
        /// Sets value with compiled filename, which consists of file name and file ending.
        /// </summary>
        private void SetValueWithComplFilename()
        {
            // Result is set before validation is signalled, so the OK command, when run, sees the
            // combined name.
            string new_value = Entry_FileNameInput.Text + _tbFileEnding.Text;
            this.Result = new_value;
            _validationSubject.OnNext(true);
        }

        private void SetValueIsValid()
        {
            string color = "#emptyWhite";
            // Result is reassigned here so it always matches the current text plus ending in the
            // valid state.
            Result = Entry_FileNameInput.Text + _tbFileEnding.Text;
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // The OK command is read when validation succeeds. A command assigned later only takes
            // effect on the next valid change.
            tapGestureRecognizer.Command = (ICommand)GetValue(OnClickOKProperty);
            // Clearing before adding keeps exactly one recognizer, so repeated validations never
            // stack commands on the label.
            Lbl_OK.GestureRecognizers.Clear();
            Lbl_OK.GestureRecognizers.Add(tapGestureRecognizer);
            Lbl_OK.SetDynamicResource(Label.TextColorProperty, color);
        }

        private void SetValueIsInvalid()
        {
            string color = "#subtleText";
            // In the invalid state, taps go to OnClickIvalid instead of the OK command.
            TapGestureRecognizer emptyView = new TapGestureRecognizer();
            emptyView.Command = OnClickIvalid;
            Lbl_OK.GestureRecognizers.Clear();
            Lbl_OK.GestureRecognizers.Add(emptyView);
            Lbl_OK.SetDynamicResource(Label.TextColorProperty, color); //set OK
        }

        public string Result { get; private set; }

        public static readonly BindableProperty OnClickCancelProperty =
            BindableProperty.Create(propertyName: nameof(OnClickCancel), returnType: typeof(ICommand), declaringType: typeof(PopupInputView), defaultValue: default(ICommand), propertyChanged: OnClickCancelPropertyChanged);
        /// <summary>
        /// Each assignment adds another recognizer without removing earlier ones. Setting the
        /// command twice leaves both attached.
        /// </summary>
        static void OnClickCancelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as PopupInputView).Lbl_Cancel.SetBinding(Label.TextProperty, "Popup_Cancel", BindingMode.OneTime, new CurrentCultureConverter());
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Command = (ICommand)newValue;
            (bindable as PopupInputView).Lbl_Cancel.GestureRecognizers.Add(tapGestureRecognizer);
        }
        public ICommand OnClickCancel { set { SetValue(OnClickCancelProperty, value); } }

        public static readonly BindableProperty OnClickOKProperty =
            BindableProperty.Create(propertyName: nameof(OnClickOK), returnType: typeof(ICommand), declaringType: typeof(PopupInputView), defaultValue: default(ICommand), propertyChanged: OnClickOKPropertyChanged);
        /// <summary>
        /// No recognizer is attached here. OK only gets a tap command from SetValueIsValid, so it
        /// does nothing until the first valid input.
        /// </summary>
        static void OnClickOKPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as PopupInputView).Lbl_OK.SetBinding(Label.TextProperty, "Popup_OK", BindingMode.OneTime, new CurrentCultureConverter());
        }
        public ICommand OnClickOK { set { SetValue(OnClickOKProperty, value); } }

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(propertyName: nameof(Title), returnType: typeof(string), declaringType: typeof(PopupInputView), defaultValue: default(string), propertyChanged: TitlePropertyChanged);
        /// <summary>
        /// The label text comes from a fixed resource key, not the assigned value. Setting Title
        /// only triggers the binding.
        /// </summary>
        static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as PopupInputView).Lbl_InputValueName.SetBinding(Label.TextProperty, "Popup_FilenameEnter", BindingMode.OneTime, new CurrentCultureConverter());
        }
        public string Title { set { SetValue(TitleProperty, value); } }

        public static readonly BindableProperty HelpTextProperty =
            BindableProperty.Create(propertyName: nameof(HelpText), returnType: typeof(string), declaringType: typeof(PopupInputView), defaultValue: default(string), propertyChanged: HelpTextPropertyChanged);
        /// <summary>
        /// As with Title, the assigned text is ignored and the fixed key is bound instead.
        /// </summary>
        static void HelpTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as PopupInputView).Lbl_InputHelp.SetBinding(Label.TextProperty, "Popup_MaxFilenameLenght", BindingMode.OneTime, new CurrentCultureConverter());
        }
        public string HelpText { set { SetValue(HelpTextProperty, value); } }

        /// <summary>
        /// Handles the text changed event for setting binding ViewModel.
        /// </summary>
        /// <param name="sender">Entry field containing Filename</param>
        /// <param name="e">Event arguments</param>
        void Handle_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((ICommand)GetValue(OnTextChangeProperty))?.Execute(e);
        }

        public static readonly BindableProperty OnTextChangeProperty =
            BindableProperty.Create(propertyName: nameof(OnTextChange), returnType: typeof(ICommand), declaringType: typeof(PopupInputView), defaultValue: default(ICommand), propertyChanged: OnTextChangePropertyChanged);
        /// <summary>
        /// The command is read when the text changes rather than cached here, so nothing needs to
        /// happen on assignment.
        /// </summary>
        static void OnTextChangePropertyChanged(BindableObject bindable, object oldValue, object newValue) { }
        public ICommand OnTextChange { set { SetValue(OnTextChangeProperty, value); } }

        public string Input
        {
            set
            {
                // This sets the entry directly. Validation only runs if the entry is focused,
                // because only focused changes are observed.
                Entry_FileNameInput.Text = value;
            }
        }

        #region IDisposable Support
        private bool disposed = false;

        /// <summary>
        /// Passes true only while the disposed flag is still false.
        /// </summary>
        public override void Dispose()
        {
            Dispose(!disposed);
        }
        #endregion
    }
}
