// Stand-in for Play services tasks (Android.Gms.Tasks), Firebase (FirebaseApp, DynamicLinks), Xamarin.Facebook app events, AppCenter Crashes, Plugin.CurrentActivity and the Xamarin.Essentials members 002 calls; no network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Android.App;
using Android.Content;
using Android.Gms.Tasks;
using Android.Runtime;

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener : IJavaObject { void OnComplete(Task task); }
    public interface IOnFailureListener : IJavaObject { void OnFailure(Java.Lang.Exception e); }
    public interface IOnSuccessListener : IJavaObject { void OnSuccess(Java.Lang.Object result); }
    // Completed when created: listeners are called as they are added.
    public abstract class Task : Java.Lang.Object
    {
        sealed class Done : Task { public Done(Java.Lang.Object result, Java.Lang.Exception e) { Result = result; Exception = e; } }
        internal static Task FromResult(Java.Lang.Object result) => new Done(result, null);
        internal static Task FromException(Java.Lang.Exception e) => new Done(null, e);
        public Java.Lang.Exception Exception { get; private set; }
        public bool IsSuccessful => Exception == null;
        public Java.Lang.Object Result { get; private set; }
        /// <summary>
        /// The listener runs inside this call, before it returns; Play services posts listeners to
        /// the main thread instead, so there they run after the call.
        /// </summary>
        public Task AddOnCompleteListener(IOnCompleteListener listener) { listener.OnComplete(this); return this; }
        public Task AddOnFailureListener(IOnFailureListener listener) { if (!IsSuccessful) listener.OnFailure(Exception); return this; }
        public Task AddOnSuccessListener(IOnSuccessListener listener) { if (IsSuccessful) listener.OnSuccess(Result); return this; }
    }
}

namespace Android.Hardware.Fingerprints
{
    public sealed class FingerprintManager : Java.Lang.Object { }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object { }
}

namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        static FirebaseApp app;
        public static FirebaseApp InitializeApp(Context context) => app ??= new FirebaseApp();
    }
}

namespace Firebase.DynamicLinks
{
    public interface IShortDynamicLink : IJavaObject { Android.Net.Uri ShortLink { get; } }
    public class PendingDynamicLinkData : Java.Lang.Object
    {
        internal PendingDynamicLinkData(Android.Net.Uri link) { Link = link; }
        public Android.Net.Uri Link { get; }
    }
    public abstract class FirebaseDynamicLinks : Java.Lang.Object
    {
        sealed class Links : FirebaseDynamicLinks { }
        internal static readonly Dictionary<string, string> shortToLong = new Dictionary<string, string>();
        public static FirebaseDynamicLinks Instance { get; } = new Links();
        public DynamicLink.Builder CreateDynamicLink() => new DynamicLink.Builder();
        // A short link is looked up by the long link it stands for; the deep link is the long link's "link" parameter.
        public Task GetDynamicLink(Intent intent)
        {
            var data = intent?.Data?.ToString();
            if (data == null) return Task.FromResult(null);
            // Only short links made by BuildShortDynamicLink in this process resolve; any other
            // data is treated as a long link, and no service is contacted. Missing data or a
            // missing link parameter gives a completed task with a null result.
            lock (shortToLong) if (shortToLong.TryGetValue(data, out var full)) data = full;
            var link = System.Uri.TryCreate(data, UriKind.Absolute, out var u) ? System.Web.HttpUtility.ParseQueryString(u.Query)["link"] : null;
            return Task.FromResult(link == null ? null : new PendingDynamicLinkData(Android.Net.Uri.Parse(link)));
        }
    }
    public sealed class DynamicLink : Java.Lang.Object
    {
        internal DynamicLink(Android.Net.Uri uri) { Uri = uri; }
        public Android.Net.Uri Uri { get; }
        public sealed class Builder : Java.Lang.Object
        {
            string domain;
            Android.Net.Uri link, longLink;
            readonly List<(string, string)> parts = new List<(string, string)>();
            public Builder SetDomainUriPrefix(string domainUriPrefix) { domain = domainUriPrefix; return this; }
            public Builder SetLink(Android.Net.Uri link) { this.link = link; return this; }
            public Builder SetLongLink(Android.Net.Uri longLink) { this.longLink = longLink; return this; }
            public Builder SetAndroidParameters(AndroidParameters androidParameters) { parts.AddRange(androidParameters.Parts); return this; }
            public Builder SetIosParameters(IosParameters iosParameters) { parts.AddRange(iosParameters.Parts); return this; }
            public Builder SetSocialMetaTagParameters(SocialMetaTagParameters socialMetaTagParameters) { parts.AddRange(socialMetaTagParameters.Parts); return this; }
            public DynamicLink BuildDynamicLink()
            {
                if (string.IsNullOrEmpty(domain) || link == null) throw new InvalidOperationException("FDL domain and link are required");
                var query = new[] { ("link", link.ToString()) }.Concat(parts).Where(p => p.Item2 != null).Select(p => p.Item1 + "=" + System.Uri.EscapeDataString(p.Item2));
                return new DynamicLink(Android.Net.Uri.Parse(domain.TrimEnd('/') + "/?" + string.Join("&", query)));
            }
            // The short link's path is a hash of the long link, under the same domain.
            public Task BuildShortDynamicLink()
            {
                string full;
                try { full = longLink?.ToString() ?? BuildDynamicLink().Uri.ToString(); }
                catch (InvalidOperationException e) { return Task.FromException(new Java.Lang.Exception(e.Message)); }
                if (!System.Uri.TryCreate(full, UriKind.Absolute, out var u)) return Task.FromException(new Java.Lang.Exception("Invalid long link: " + full));
                // The short link is made locally and kept only in shortToLong for this process. 12
                // hash bytes give 16 Base64 characters with no '=' padding, and '+' and '/' are
                // swapped so the code fits a path.
                var code = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(full)), 0, 12).Replace('+', 'x').Replace('/', 'y').TrimEnd('=');
                var shortLink = u.GetLeftPart(UriPartial.Authority) + "/" + code;
                lock (FirebaseDynamicLinks.shortToLong) FirebaseDynamicLinks.shortToLong[shortLink] = full;
                return Task.FromResult(new Short(Android.Net.Uri.Parse(shortLink)));
            }
        }
        sealed class Short : Java.Lang.Object, IShortDynamicLink
        {
            public Short(Android.Net.Uri uri) { ShortLink = uri; }
            public Android.Net.Uri ShortLink { get; }
        }
        public sealed class AndroidParameters : Java.Lang.Object
        {
            internal (string, string)[] Parts;
            public sealed class Builder : Java.Lang.Object
            {
                readonly string package;
                public Builder(string packageName) { package = packageName; }
                public AndroidParameters Build() => new AndroidParameters { Parts = new[] { ("apn", package) } };
            }
        }
        public sealed class IosParameters : Java.Lang.Object
        {
            internal (string, string)[] Parts;
            public sealed class Builder : Java.Lang.Object
            {
                readonly string bundle;
                public Builder(string bundleId) { bundle = bundleId; }
                public IosParameters Build() => new IosParameters { Parts = new[] { ("ibi", bundle) } };
            }
        }
        public sealed class SocialMetaTagParameters : Java.Lang.Object
        {
            internal (string, string)[] Parts;
            public sealed class Builder : Java.Lang.Object
            {
                string title, description;
                Android.Net.Uri image;
                public Builder SetTitle(string title) { this.title = title; return this; }
                public Builder SetDescription(string description) { this.description = description; return this; }
                public Builder SetImageUrl(Android.Net.Uri imageUrl) { image = imageUrl; return this; }
                public SocialMetaTagParameters Build() => new SocialMetaTagParameters { Parts = new[] { ("st", title), ("sd", description), ("si", image?.ToString()) } };
            }
        }
    }
}

namespace Xamarin.Facebook.AppEvents
{
    public class AppEventsLogger : Java.Lang.Object
    {
        internal static readonly List<string> events = new List<string>();
        /// <summary>
        /// Events are only appended to the events list; nothing is sent, and the application
        /// argument is ignored.
        /// </summary>
        public static void ActivateApp(Application application) => LogAppEvent("fb_mobile_activate_app");
        public static AppEventsLogger NewLogger(Context context) => new AppEventsLogger();
        public void LogEvent(string eventName) => LogAppEvent(eventName);
        static void LogAppEvent(string name) { lock (events) events.Add(name); }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorAttachmentLog { }
    public class Crashes
    {
        internal static readonly List<(Exception, IDictionary<string, string>)> errors = new List<(Exception, IDictionary<string, string>)>();
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            // The error and its properties are kept in memory only; attachments are ignored and
            // nothing is uploaded.
            lock (errors) errors.Add((exception, properties));
        }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        void Init(Application application);
        Activity Activity { get; set; }
    }
    public static class CrossCurrentActivity
    {
        sealed class Current_ : ICurrentActivity
        {
            /// <summary>
            /// Init does nothing here, so Activity changes only when something sets it, unlike the
            /// plugin, which follows activity lifecycle callbacks.
            /// </summary>
            public void Init(Application application) { }
            public Activity Activity { get; set; }
        }
        public static ICurrentActivity Current { get; } = new Current_();
    }
}

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => AppHost.RunOnUi(action);
    }
    public static class DeviceInfo
    {
        /// <summary>
        /// Always reports 10.0, not the device's version.
        /// </summary>
        public static Version Version => new Version(10, 0);
    }
    public static class Platform
    {
        public static void Init(Activity activity, Android.OS.Bundle bundle) => Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity ??= activity;
    }
    public static class Browser { }
}
