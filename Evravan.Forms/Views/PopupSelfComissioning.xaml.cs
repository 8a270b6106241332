/*
 * A popup view that hands whatever ICommand is bound to its two bindable properties on to its
 * Cancel and OK buttons. Each property's change callback casts the owning popup and writes the new
 * command onto the matching button, so the buttons only pick up a command when the property value
 * changes.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupSelfComissioning : PopupContainer
    {
    public PopupSelfComissioning()
        {
            // Builds the XAML-defined CancelButton and OkButton, which both change callbacks write
            // to.
            InitializeComponent();
        }
        
        public static readonly BindableProperty OnClickCancelProperty =
            BindableProperty.Create(nameof(OnClickCancel), typeof(ICommand), typeof(PopupSelfComissioning), propertyChanged:OnClickCancelPropertyChanged);

        private static void OnClickCancelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            PopupSelfComissioning lPopup = (PopupSelfComissioning)bindable;
            // A null new value clears the button's command.
            lPopup.CancelButton.Command = (ICommand) newValue;
        }

        public ICommand OnClickCancel { get=>(ICommand)GetValue(OnClickCancelProperty); set=>SetValue(OnClickCancelProperty, value);}

        public static readonly BindableProperty OnClickOKProperty =
            BindableProperty.Create(nameof(OnClickOK), typeof(ICommand), typeof(PopupSelfComissioning), propertyChanged: OnClickOkPropertyChanged);
        
        private static void OnClickOkPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            PopupSelfComissioning lPopup = (PopupSelfComissioning)bindable;
            // Same forwarding as the cancel callback, but to OkButton.
            lPopup.OkButton.Command = (ICommand) newValue;
        }
        
        public ICommand OnClickOK { get=>(ICommand)GetValue(OnClickOKProperty); set=>SetValue(OnClickOKProperty, value);}
    }
}
