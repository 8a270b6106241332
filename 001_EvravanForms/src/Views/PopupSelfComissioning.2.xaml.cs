using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using Evravan.Core.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    /// <summary>
    /// Popup self comissioning.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupSelfComissioning : PopupContainer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Evravan.Forms.Views.PopupSelfComissioning"/> class.
        /// </summary>
        public PopupSelfComissioning()
        {
            InitializeComponent();
        }

        public static readonly BindableProperty OnClickCancelProperty =
            BindableProperty.Create(propertyName: nameof(OnClickCancel), returnType: typeof(ICommand), declaringType: typeof(PopupSelfComissioning), defaultValue: default(ICommand), propertyChanged: OnClickCancelPropertyChanged);
        /// <summary>
        /// Each assignment adds another Cancel recognizer, and earlier ones stay attached.
        /// </summary>
        static void OnClickCancelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as PopupSelfComissioning).Lbl_Cancel.SetBinding(Label.TextProperty, "Popup_Cancel", BindingMode.OneTime, new CurrentCultureConverter());
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Command = (ICommand)newValue;
            (bindable as PopupSelfComissioning).Lbl_Cancel.GestureRecognizers.Add(tapGestureRecognizer);
        }
        public ICommand OnClickCancel { set { SetValue(OnClickCancelProperty, value); } }

        public static readonly BindableProperty OnClickOKProperty =
            BindableProperty.Create(propertyName: nameof(OnClickOK), returnType: typeof(ICommand), declaringType: typeof(PopupSelfComissioning), defaultValue: default(ICommand), propertyChanged: OnClickOkPropertyChanged);
        /// <summary>
        /// Unlike the input popups, OK is wired immediately with no validation gate, so it is
        /// tappable as soon as the command is set.
        /// </summary>
        static void OnClickOkPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as PopupSelfComissioning).Lbl_OK.SetBinding(Label.TextProperty, "Popup_OK", BindingMode.OneTime, new CurrentCultureConverter());
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Command = (ICommand)newValue;
            (bindable as PopupSelfComissioning).Lbl_OK.GestureRecognizers.Add(tapGestureRecognizer);
        }
        public ICommand OnClickOK { set { SetValue(OnClickOKProperty, value); } }
    }
}
