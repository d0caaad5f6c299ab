/*
 * Launcher activity that marks the OS as Android in VersionManager and initializes
 * Xamarin.Essentials and Firebase with this activity. It then starts WordsSearchActivity and
 * finishes itself, so Back does not return here.
 */
using Android.App;
using Android.OS;
using Firebase;
using IxvaLia.Core.Services;
using Xamarin.Essentials;

namespace IxvaLia.Droid.Pages
{
    [Activity(Label = "IxvaLia", Theme = "@style/SplashLightTheme", MainLauncher = true, Exported = true)]
    public class SplashScreen : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            VersionManager.OS = VersionManager.OSType.Android;
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            FirebaseApp.InitializeApp(this);
            LaunchApp();
        }
        private void LaunchApp()
        {
            StartActivity(typeof(WordsSearchActivity));
            Finish();
        }

    }
}
