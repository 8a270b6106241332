// Stand-in for Firebase (Xamarin.Firebase.Common): the app object the start configures; nothing is collected or sent.
using Android.Content;

namespace Firebase
{
    public sealed class FirebaseApp : Java.Lang.Object
    {
        private FirebaseApp()
        {
        }

        public static FirebaseApp Instance { get; private set; }

        public static FirebaseApp InitializeApp(Context context) => Instance ??= new FirebaseApp();

        public void SetDataCollectionDefaultEnabled(Java.Lang.Boolean enabled)
        {
        }
    }
}
