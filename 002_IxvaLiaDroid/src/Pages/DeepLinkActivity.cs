/*
 * Receives link intents from the three filters below, turns each into a deep link for
 * NavigationService, then closes itself. Intents with a package name are resolved through Firebase
 * Dynamic Links, and the results land on this activity's OnSuccess and OnFailure. Intents without
 * a package name are checked and navigated from their Data right away. New intents sent to a
 * running instance always go through Firebase resolution. Every path ends in Finish, either
 * directly or through one of the two listeners.
 */
using System;
using Android.App;
using Android.Content;
using Android.Gms.Tasks;
using Android.OS;
using Android.Runtime;
using Firebase.DynamicLinks;
using Java.Lang;
using IxvaLia.Core;
using IxvaLia.Core.Services;
using IxvaLia.Droid.Services;
using Xamarin.Essentials;
using Android.Net;
using Uri = Android.Net.Uri;

namespace IxvaLia.Droid.Pages
{
    /// <summary>
    /// Links to the first host match both http and https. The second host matches https only and
    /// asks for verification. The custom scheme uses the host part to name the section, such as
    /// articles, declensions or conjugations.
    /// </summary>
    [Activity(Exported = true)]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataSchemes = new[] { "http", "https" },
        DataHost = "dictionary.example",
        DataPathPrefixes = new[] { "/articles", "/declensions", "/conjugations" })]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "https",
        DataHost = "dictionary-links.example",
        DataPathPrefixes = new[] { "/articles", "/declensions", "/conjugations" },
        AutoVerify = true)]
    [IntentFilter(new []{Intent.ActionView},
        Categories = new[] {Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "ixvalia",
        DataHosts = new []{"articles", "declensions", "conjugations"},
        AutoVerify = true)]
    public class DeepLinkActivity : Activity, IOnSuccessListener, IOnFailureListener
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (Intent != null)
            {
            
                // A non-empty Package sends the intent to dynamic-link resolution; without one,
                // the raw Data URI is used.
                if (!string.IsNullOrEmpty(Intent?.Package))
                {
                    
                    // Only the Children version type resolves dynamic links; any other type closes
                    // without navigating.
                    if (VersionManager.VersionType == SanVersionType.Children)
                    {
                        // Resolution is asynchronous, so Finish is left to OnSuccess and OnFailure.
                        FirebaseDynamicLinks.Instance.GetDynamicLink(Intent)
                            .AddOnSuccessListener(this)
                            .AddOnFailureListener(this);
                    }
                    else
                    {
                        Finish();
                    }
                }
                else
                {
                    var uri = Intent.Data;
   
                    // A missing URI, or one that IsDeepLink rejects, is ignored, and the activity
                    // still finishes.
                    if (uri != null && NavigationService.IsDeepLink(uri))
                    {
                        NavigationService.NavigateWithDeepLink(uri, this);
                    }

                    Finish();
                }
            }
            else
            {
                Finish();
            }
        }
        


        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // Base OnNewIntent does not replace Intent, so the new link is read from the parameter.
            FirebaseDynamicLinks.Instance.GetDynamicLink(intent)
                 .AddOnSuccessListener(this)
                 .AddOnFailureListener(this);
        }

        public void OnSuccess(Java.Lang.Object result)
        {
            Uri deepLink = null;
  
            // A null result fails this pattern test, so deepLink stays null and nothing is
            // navigated.
            if (result is PendingDynamicLinkData linkData)
            {
                deepLink = linkData.Link;
            }

            if (deepLink != null && NavigationService.IsDeepLink(deepLink))
            {
                NavigationService.NavigateWithDeepLink(deepLink, this);
            }

            Finish();
        }

        // Compares name with the last dot-separated part of each app task's top activity short
        // class name, so ".Pages.MainActivity" matches "MainActivity". Returns true at the first
        // match.
        bool CheckActivityInStack(string name)
        {
            ActivityManager am = (ActivityManager)GetSystemService(Android.Content.Context.ActivityService);
            foreach (ActivityManager.AppTask task in am.AppTasks)
            {
                string[] nameSplitted = task.TaskInfo.TopActivity.ShortClassName.Split('.');
                if (nameSplitted[nameSplitted.Length - 1] == name)
                    return true;
            }

            return false;
        }

        // Reports the error, then finishes as OnSuccess does.
        public void OnFailure(Java.Lang.Exception ex)
        {
            MessageService.ShowAndTrackError(ex, null);
            Finish();
        }

        
    }



}
