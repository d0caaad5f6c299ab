/*
 * Looks up string resources through the current activity's Resources, so an activity must be
 * tracked by CrossCurrentActivity at call time.
 */
using Android.Runtime;
using IxvaLia.Core.Interfaces;
using IxvaLia.Core.Services;
using Xamarin.Essentials;
using App = Android.App.Application;

namespace IxvaLia.Droid.Platform
{
    public static class ResourceExtensions
    {
        /// <summary>
        /// Evaluated on each access, so it reflects whichever activity is current.
        /// </summary>
        public static Android.App.Activity Activity => Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;

        public static string GetString(int resource)
        {
            return Activity.Resources.GetString(resource);
        }
    }
}
