// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: loads the Forms application and "shows" its pages (no screen: the page on top gets Appearing and Disappearing).
using System.Linq;
using AndroidX.AppCompat.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        private Application _application;
        private Page _shownPage;
        private bool _started;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        /// <summary>
        /// Makes the application the current one and shows the page on top: the last modal page,
        /// else MainPage. Whenever another page comes on top (MainPage set, modal page pushed or
        /// popped), the page that was shown gets Disappearing and the new one Appearing.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            _application = application;
            Application.Current = application;
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    ShowTopPage();
                }
            };
            application.ModalPushed += (sender, e) => ShowTopPage();
            application.ModalPopped += (sender, e) => ShowTopPage();
            ShowTopPage();
        }

        /// <summary>
        /// The application gets its OnStart when the activity first starts.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            if (_started || _application == null)
            {
                return;
            }
            _started = true;
            _application.SendStart();
        }

        private void ShowTopPage()
        {
            var mainPage = _application.MainPage;
            var topPage = mainPage?.Navigation.ModalStack.LastOrDefault() ?? mainPage;
            if (topPage == _shownPage)
            {
                return;
            }
            _shownPage?.SendDisappearing();
            _shownPage = topPage;
            topPage?.SendAppearing();
        }
    }
}
