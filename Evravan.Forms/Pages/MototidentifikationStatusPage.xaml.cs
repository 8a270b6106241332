/*
 * A page whose only code of its own is a constructor that builds the XAML-defined layout.
 */
using Evravan.Forms.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evravan.Forms.Pages
{
    public partial class MototidentifikationStatusPage : BaseConnectedStatePage
    {
        public MototidentifikationStatusPage( )
        {
            // Builds the controls declared in the XAML markup; named elements are unset until this
            // runs.
            InitializeComponent( );
        }
    }
}
