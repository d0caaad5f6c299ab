/*
 * Creates a Firebase short dynamic link and returns it as a .NET Task<Uri>. FormDynamicLink builds
 * the target URL from host, page type and query string. It wraps that URL in a long dynamic link
 * with Android, iOS and social preview parameters, then asks Firebase to shorten it. The Firebase
 * callbacks OnComplete and OnFailure, implemented by this same object, settle the task with the
 * short link or the error. tcs is replaced on every call, so a callback settles whichever request
 * is current.
 */
using System;
using System.Threading.Tasks;
using Android.Gms.Tasks;
using Firebase.DynamicLinks;
using Android.Runtime;
using IxvaLia.Core.Interfaces;
using IxvaLia.Core.Services;
using NorraZo.Core.Interfaces.Services;
using NorraZo.Core.Services;

namespace IxvaLia.Droid.Platform
{
    public class DeepLinkExtension : Java.Lang.Object, IDeepLinkExtension, IOnCompleteListener, IOnFailureListener
    {
        /// <summary>
        /// Bridges Firebase's callback API to the awaitable result; a new one is made for each
        /// request.
        /// </summary>
        private TaskCompletionSource<Uri> tcs;
        readonly ILogger Logger = DependencyService.Resolve<ILogger>().GetCurrentClassLogger(false);

        #region IDeepLinkExtension implementation

        public Task<Uri> FormDynamicLink(string host, string dynamicLinkServer, string iosBundle, string androidBundle, string pageType, string parameters, 
                                            string socialTitle, string socialDescription, string socialIcon)
        {
            Logger.Info("FormDynamicLink Android");
            tcs = new TaskCompletionSource<Uri>();

            // Joined as host/pageType?parameters, so parameters must already be a query string and
            // host must be absolute for the Uri constructor.
            var parameterUri = new Uri(host+"/"+pageType+"?"+parameters);

            Logger.Info($"ParameterUri: {parameterUri}");

            var socialDetails = new DynamicLink.SocialMetaTagParameters.Builder()
                                                .SetImageUrl(Android.Net.Uri.Parse(socialIcon))
                                                .SetTitle(socialTitle)
                                                .SetDescription(socialDescription)
                                                .Build();

            // The long link is assembled locally; only the shortening below is sent to Firebase.
            var longLink = FirebaseDynamicLinks.Instance.CreateDynamicLink()
                                                        .SetLink(Android.Net.Uri.Parse(parameterUri.AbsoluteUri))
                                                        .SetDomainUriPrefix(dynamicLinkServer)
                                                        .SetAndroidParameters(new DynamicLink.AndroidParameters.Builder(androidBundle).Build())
                                                        .SetIosParameters(new DynamicLink.IosParameters.Builder(iosBundle).Build())
                                                        .SetSocialMetaTagParameters(socialDetails)
                                                        .BuildDynamicLink();

            Logger.Info($"LongLink: {longLink.Uri}");

            // Both listeners are registered. A failed task reaches both OnComplete and OnFailure,
            // so the error paths use TrySetException.
            FirebaseDynamicLinks.Instance.CreateDynamicLink()
                                         .SetLongLink(longLink.Uri)
                                         .BuildShortDynamicLink()
                                         .AddOnCompleteListener(this)
                                         .AddOnFailureListener(this);

            return tcs.Task;
        }

        #endregion

        #region IOnCompleteListener implementation

        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            Logger.Info("OnComplete");

            if (task.IsSuccessful)
            {
                // Result arrives as a Java object and must be JavaCast to the short-link
                // interface.
                var shortDynamicLink = task.Result.JavaCast<IShortDynamicLink>();

                Logger.Info($"ShortLink: {shortDynamicLink.ShortLink}");

                Android.Net.Uri link = shortDynamicLink.ShortLink;

                // On success only OnComplete runs, so this is the single completion of the task.
                tcs.SetResult(new Uri(link.ToString()));
            }
            else
            {
                Logger.Info("Url=null");
                // The task's own exception becomes the fault seen by the awaiting caller.
                tcs.TrySetException(task.Exception);
            }
        }

        #endregion

        #region IOnFailureListener implementation

        /// <summary>
        /// Failure listener; TrySetException ignores the call if OnComplete already faulted the
        /// task.
        /// </summary>
        public void OnFailure(Java.Lang.Exception e)
        {
            Logger.Error("Error to create deep link ");
            tcs.TrySetException(e);
        }

        #endregion
    }
}
