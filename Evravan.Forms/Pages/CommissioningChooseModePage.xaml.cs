/*
 * Lets the user pick one of two modes for the page. Tapping either option sets the bindable Mode
 * property, and Mode's change callback toggles the two radio buttons so just one shows as
 * selected.
 */
using Evravan.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Pages {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommissioningChooseModePage : BaseConnectedStatePage {
        public CommissioningChooseModePage() {
            // InitializeComponent must run first, because the named tap elements and radio buttons
            // it builds are used right after.
            InitializeComponent();   
            FrequenzstellbetriebTapped.Command = new Command(() => Mode = ChooseMode.Frequenzstellbetrieb);
            FestfrequenzTapped.Command = new Command(() => Mode = ChooseMode.Festfrequenz);
        }
        
        /// <summary>
        /// Defaults to Frequenzstellbetrieb; the change callback does not run for this default,
        /// only when a different value is set.
        /// </summary>
        public static readonly BindableProperty ModeProperty = BindableProperty.Create(nameof(Mode), typeof(ChooseMode), typeof(CommissioningChooseModePage), ChooseMode.Frequenzstellbetrieb, Xamarin.Forms.BindingMode.OneWay, null, ModePropertyChanged);

        private static void ModePropertyChanged(BindableObject bindable, object oldValue, object newValue) {
            var page = (CommissioningChooseModePage)bindable;
            
            var mode = (ChooseMode)newValue;

            switch (mode) {
                case ChooseMode.Festfrequenz: {
                    page.FrequenzstellbetriebRadioButton.IsSelected = false;
                    page.FestfrequenzRadioButton.IsSelected = true;
                    break;
                }
                case ChooseMode.Frequenzstellbetrieb:
                // Any value other than Festfrequenz, including an undefined enum value, selects
                // Frequenzstellbetrieb.
                default: {
                    page.FrequenzstellbetriebRadioButton.IsSelected = true;
                    page.FestfrequenzRadioButton.IsSelected = false;
                    break;
                }
            }
        }

        public ChooseMode Mode {
            get => (ChooseMode)GetValue(ModeProperty);
            // Setting the value Mode already holds does not raise ModePropertyChanged.
            set => SetValue(ModeProperty, value);
        }
    }
}
