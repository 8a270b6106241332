/*
 * Edits a file name in a popup, showing the bare name while the entry has focus and the name plus
 * its extension otherwise. The constructor turns the entry's text and focus events into
 * observables and hands them to four handlers. Focus swaps the shown text, and focused edits are
 * either accepted, which updates the stored name, Result and the OK button, or reverted and
 * flagged invalid. All subscriptions go into one CompositeDisposable released in Dispose, and the
 * bindable properties forward commands and texts to the child controls.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Evravan.Forms.Effects;
using Evravan.Forms.Styles;
using Evravan.Forms.Utils;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupInputView : PopupContainer
    {
        /// <summary>
        /// Bare name without extension; after construction only accepted focused edits change it,
        /// so it always holds the last valid name.
        /// </summary>
        string _fileName;
        readonly string _fileEnding;
        /// <summary>
        /// Owns every subscription made in the constructor, so they can be disposed together.
        /// </summary>
        readonly CompositeDisposable _subscriptionDisposables = new CompositeDisposable();

        public PopupInputView(string fileName, string fileEnding)
        {
            InitializeComponent();

            // Result starts as the given bare name, so it is set even if the user never edits.
            Result = fileName;
            _fileName = fileName;
            _fileEnding = fileEnding;

            // The entry first shows the complete name, for example "report" and "txt" become
            // "report.txt".
            SetValueWithComplFilename();

            // Each subscription to this observable attaches its own TextChanged handler, so every
            // Handle method below hears each change independently.
            IObservable<TextChangedEventArgs> entryTextChanged =
                from eventPattern in Observable.FromEventPattern<TextChangedEventArgs>(x => PopupEntry.TextChanged += x, x => PopupEntry.TextChanged -= x)
                select eventPattern.EventArgs;

            // Merges both focus events into one stream that emits true on focus and false on
            // unfocus.
            IObservable<bool> focusChanged =
                Observable.Merge(
                    from eventPattern in Observable.FromEventPattern<FocusEventArgs>(x => PopupEntry.Focused += x, x => PopupEntry.Focused -= x)
                    select eventPattern.EventArgs.IsFocused,
                    from eventPattern in Observable.FromEventPattern<FocusEventArgs>(x => PopupEntry.Unfocused += x, x => PopupEntry.Unfocused -= x)
                    select eventPattern.EventArgs.IsFocused);

            // Only edits made while the field has focus are validated, so programmatic text swaps
            // on focus and unfocus (bare name vs. name with extension) are never checked or
            // stored. isInvalid is true when the new text is empty or holds an invalid file-name
            // character.
            IObservable<(bool isInvalid, TextChangedEventArgs args)> 
                textChangeWhenFocused = from newAndOldValue in entryTextChanged
                                        where PopupEntry.IsFocused
                                        select (isInvalid: ContainsInvalidChar(newAndOldValue.NewTextValue), args: newAndOldValue);

            HandleFocus(focusChanged);

            HandleUnfocus(focusChanged);

            HandleInvalidInput(textChangeWhenFocused);
            HandleValidInput(textChangeWhenFocused);
        }

        static string GetComplFilename(string fileName, string fileEnding) => $"{fileName}.{fileEnding}";
        /// <summary>
        /// Null or empty text counts as invalid as well.
        /// </summary>
        static bool ContainsInvalidChar(string value) => string.IsNullOrEmpty(value) || value.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0;

        /// <summary>
        /// On losing focus the entry returns to the complete name built from the last accepted bare
        /// name.
        /// </summary>
        void HandleUnfocus(IObservable<bool> focusObservable) =>
            focusObservable
                .WhereIsFalse()
                .Subscribe(_ => SetValueWithComplFilename())
                .DisposeWith(_subscriptionDisposables);

        /// <summary>
        /// On gaining focus only the bare name is shown, so the user edits the name and never the
        /// extension.
        /// </summary>
        void HandleFocus(IObservable<bool> focusObservable) =>
            focusObservable
                .WhereIsTrue()
                .Subscribe(_ => PopupEntry.Text = _fileName)
                .DisposeWith(_subscriptionDisposables);

        /// <summary>
        /// Result follows every accepted edit and so holds the bare name, without extension.
        /// </summary>
        void HandleValidInput(IObservable<(bool isInvalid, TextChangedEventArgs args)> textChangeWhenFocusedObservable) =>
            textChangeWhenFocusedObservable
                .Where(data => !data.isInvalid)
                .Select(data => data.args.NewTextValue)
                .Subscribe(newValue =>
                {
                    _fileName = newValue;
                    Result = _fileName;
                    SetValueIsValid();
                })
                .DisposeWith(_subscriptionDisposables);

        /// <summary>
        /// Invalid edits are undone by writing a replacement text back into the entry.
        /// </summary>
        void HandleInvalidInput(IObservable<(bool isInvalid, TextChangedEventArgs args)> textChangeWhenFocusedObservable) =>
            textChangeWhenFocusedObservable
                .Where(data => data.isInvalid)
                .Select(data => GetOldValueOrEmpty(data.args.NewTextValue, data.args.OldTextValue))
                .Subscribe(oldValue =>
                {
                    // Writing the old text raises a nested change while focused, which the valid
                    // handler accepts and marks valid; SetValueIsInvalid runs afterward, so the
                    // invalid state is what remains. For an emptied field the text stays empty and
                    // OK stays disabled while _fileName keeps the last valid name.
                    PopupEntry.Text = oldValue;
                    SetValueIsInvalid();
                })
                .DisposeWith(_subscriptionDisposables);

        /// <summary>
        /// Typing "a/" over "a" gives "a", so the bad character is removed; clearing the field
        /// gives "" instead of restoring the old text.
        /// </summary>
        static string GetOldValueOrEmpty(string value, string oldValue) => string.IsNullOrEmpty(value) ? string.Empty : oldValue;

        void SetValueWithComplFilename() => PopupEntry.Text = GetComplFilename(_fileName, _fileEnding);
        /// <summary>
        /// Enables OK and hides the error label; it is called after every accepted edit.
        /// </summary>
        void SetValueIsValid()
        {
            OKButton.IsEnabled = true;
            InvalidValueLabel.IsVisible = false;
        }

        /// <summary>
        /// Disables OK and shows the error label so that an invalid name cannot be confirmed.
        /// </summary>
        void SetValueIsInvalid()
        {
            OKButton.IsEnabled = false;
            InvalidValueLabel.IsVisible = true;
        }

        public string Result { get; private set; }

        /// <summary>
        /// Setting this property assigns the command straight to the cancel button.
        /// </summary>
        public static readonly BindableProperty OnClickCancelProperty =
            BindableProperty.Create(
                nameof(OnClickCancel),
                typeof(ICommand),
                typeof(PopupInputView),
                defaultValue: default(ICommand),
                propertyChanged: OnClickCancelPropertyChanged);

        static void OnClickCancelPropertyChanged(BindableObject bindable, object oldValue, object newValue) =>
            (bindable as PopupInputView).CancelButton.Command = newValue as ICommand;

        public ICommand OnClickCancel
        {
            get => (ICommand)GetValue(OnClickCancelProperty);
            set => SetValue(OnClickCancelProperty, value);
        }

        /// <summary>
        /// Setting this property assigns the command straight to the OK button, which the
        /// validation handlers enable and disable.
        /// </summary>
        public static readonly BindableProperty OnClickOKProperty =
            BindableProperty.Create(
                nameof(OnClickOK),
                typeof(ICommand),
                typeof(PopupInputView),
                    defaultValue: default(ICommand),
                    propertyChanged: OnClickOKPropertyChanged);

        static void OnClickOKPropertyChanged(BindableObject bindable, object oldValue, object newValue) =>
            (bindable as PopupInputView).OKButton.Command = newValue as ICommand;

        public ICommand OnClickOK
        {
            get => (ICommand)GetValue(OnClickOKProperty);
            set => SetValue(OnClickOKProperty, value);
        }

        /// <summary>
        /// The title text is copied to the title label each time it changes.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(
                nameof(Title),
                typeof(string),
                typeof(PopupInputView),
                defaultValue: default(string),
                propertyChanged: TitlePropertyChanged);

        static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue) =>
            (bindable as PopupInputView).TitleView.Text = newValue as string;

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// The help text is copied to the help label each time it changes.
        /// </summary>
        public static readonly BindableProperty HelpTextProperty =
            BindableProperty.Create(
                nameof(HelpText),
                typeof(string),
                typeof(PopupInputView),
                defaultValue: default(string),
                propertyChanged: HelpTextPropertyChanged);

        static void HelpTextPropertyChanged(BindableObject bindable, object oldValue, object newValue) =>
            (bindable as PopupInputView).HelpTextView.Text = newValue as string;

        public string HelpText
        {
            get => (string)GetValue(HelpTextProperty);
            set => SetValue(HelpTextProperty, value);
        }


        void Handle_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        public static readonly BindableProperty OnTextChangeProperty =
            BindableProperty.Create(
                nameof(OnTextChange),
                typeof(ICommand),
                typeof(PopupInputView),
                defaultValue: default(ICommand),
                propertyChanged: OnTextChangePropertyChanged);

        static void OnTextChangePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {}

        public ICommand OnTextChange
        {
            get => (ICommand)GetValue(OnTextChangeProperty);
            set => SetValue(OnTextChangeProperty, value);
        }

        /// <summary>
        /// Reads and writes the entry text directly; a value set while focused goes through
        /// validation, but one set while unfocused leaves _fileName and Result unchanged.
        /// </summary>
        public string Input
        {
            get => PopupEntry.Text;
            set => PopupEntry.Text = value;
        }

        /// <summary>
        /// Disposing the subscriptions first detaches the event handlers, so the Unfocus call that
        /// follows no longer rewrites the entry text.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            _subscriptionDisposables.Dispose();
            PopupEntry.Unfocus();
        }
    }
}
