/*
 * Turns incoming web links into Android activity intents, and builds and shares Firebase dynamic
 * links that point back to them. A link qualifies only if it begins with webPageScheme. It is then
 * decoded, stripped of the scheme and split on '?' and '&'. The first piece names the page
 * (articles, declensions or conjugations), and the rest are read as key=value pairs. A matched
 * page yields an intent carrying the word and page-specific extras, which is started and reported
 * as a DeepLink event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Tasks;
using Android.Net;
using Android.Views;
using Firebase.DynamicLinks;
using Java.IO;
using Newtonsoft.Json;
using IxvaLia.Core;
using IxvaLia.Core.Services;
using IxvaLia.Droid.Pages;
using IxvaLia.Droid.Platform;
using NorraZo.Core.Extensions;
using Uri = Android.Net.Uri;

namespace IxvaLia.Droid.Services
{
    public static class NavigationService
    {
        static readonly string webPageScheme = "https://dictionary.example";
        /// <summary>
        /// Plain prefix match on the whole URI text; null returns false instead of throwing.
        /// </summary>
        public static bool IsDeepLink(this Uri uri)
        {
            if (uri == null) return false;
            if (uri.ToString().StartsWith(webPageScheme)) return true;
            return false;
        }

        public static void NavigateWithDeepLink(this Uri uri, Context context)
        {
            if (IsDeepLink(uri))
            {
                // Round-tripping through System.Uri normalises the text before decoding. The
                // scheme test below uses this normalised form, while the decoded form is what gets
                // parsed.
                string url = new System.Uri(uri.ToString()).AbsoluteUri;
                string parsedUrl = DecodeUrl(url);
                string pageType = "";
                Intent intent = null;
                if (url.StartsWith(webPageScheme))
                {
                    intent = GetPageFromUrl(parsedUrl, webPageScheme, context, out pageType);
                }

                // No activity is started and no event is tracked when the page name is unknown or
                // the word parameter is missing.
                if (intent != null)
                {
                    context.StartActivity(intent);
                    EventAnalyst.TrackEvent(SanEvents.DeepLink, new Dictionary<string, string>() { { "Type", pageType } });

                }
            }
        }

        /// <summary>
        /// Example: "&lt;scheme&gt;/articles?word=abc&amp;highlight=ab" becomes
        /// "articles?word=abc&amp;highlight=ab" once the scheme and leading slash are removed. It
        /// then splits into "articles", "word=abc" and "highlight=ab". The first piece picks the
        /// case, and the others are looked up by key. pageType stays null unless a case builds an
        /// intent.
        /// </summary>
        private static Intent GetPageFromUrl(string url, string scheme, Context context, out string pageType)
        {
            Intent intent = null;
            string urlWithoutScheme = url.Remove(0, scheme.Length);
            if (urlWithoutScheme.StartsWith("/"))
                urlWithoutScheme = urlWithoutScheme.Remove(0, 1);

            var parameters = urlWithoutScheme.Split('?', '&');
            string word = GetWordParameter(parameters);
            pageType = null;

            if (parameters.Length > 0)
            {
                string pageName = parameters[0];
                switch (pageName)
                {
                    case "articles":
                        if (!string.IsNullOrEmpty(word))
                        {
                            pageType = "Articles";
                            // The searchedWord extra is added only when a highlight value is
                            // present.
                            string searchedWord = GetParameterByKey(parameters, "highlight");

                            intent = new Intent(context, typeof(WordArticlesActivity));
                            intent.PutExtra("name", word);
                            if (!string.IsNullOrEmpty(searchedWord))
                                intent.PutExtra("searchedWord", searchedWord);
                        }
                        break;
                    case "declensions":
                        if (!string.IsNullOrEmpty(word))
                        {
                            pageType = "Declensions";
                            string gender = GetGenderParameter(parameters);

                            // A missing gender becomes "a". If that value, or any supplied one, is
                            // not a SanGenderLatinShort name, Enum.TryParse fails and m is used
                            // instead.
                            if (string.IsNullOrEmpty(gender))
                                gender = "a";

                            var genderValue = Enum.TryParse(gender, out SanGenderLatinShort parsedGender) ? parsedGender : SanGenderLatinShort.m;

                            // Declensions open the same ConjugationPage as conjugations, but with
                            // a gender extra rather than group and type extras.
                            intent = new Intent(context, typeof(ConjugationPage));
                            intent.PutExtra("name", word);
                            intent.PutExtra("gender", genderValue.ToString());
                        }
                        break;
                    case "conjugations":
                        if (!string.IsNullOrEmpty(word))
                        {
                            pageType = "Conjugations"; 
                            string verbGroup = GetVerbGroupParameter(parameters);
                            // The intent receives the group as the raw string, which defaults to
                            // "1" when absent.
                            if (string.IsNullOrEmpty(verbGroup)) verbGroup = "1";
                            int.TryParse(verbGroup, out var verbGroupId);
                            if (verbGroupId == -1) verbGroupId = -1;

                            SanConjugationTypeLatin verbConjugation = parameters.GetVerbConjugationParameter();

                            intent = new Intent(context, typeof(ConjugationPage));
                            intent.PutExtra("name", word);
                            intent.PutExtra("group", verbGroup);
                            intent.PutExtra("type", verbConjugation.ToString());
                        }
                        break;
                }
            }
            return intent;
        }

        /// <summary>
        /// Unescapes twice so that doubly encoded text also decodes: "%2520" becomes "%20" and then
        /// a space.
        /// </summary>
        private static string DecodeUrl(this string encodedUrl)
        {
            return System.Uri.UnescapeDataString(System.Uri.UnescapeDataString(encodedUrl));
        }

        /// <summary>
        /// Takes the first piece that starts with the key and returns the text after its first '='.
        /// For example, "word=abc" gives "abc". Returns null when no piece matches.
        /// </summary>
        private static string GetParameterByKey(this string[] parameters, string key)
        {
            string param = null;
            if (parameters.Any(i => i.StartsWith(key)))
                param = parameters.First(i => i.StartsWith(key)).Split("=")[1];
            return param;
        }

        /// <summary>
        /// Works on an unsplit string. It slices from the key's first occurrence up to the next
        /// '&amp;' or the end, then returns what follows '='. For "type=normal&amp;word=a" and key
        /// "type", the slice is "type=normal" and the result is "normal".
        /// </summary>
        private static string GetParameterByKey(this string url, string key)
        {
            string param = null;
            if (url.Contains(key))
            {
                int paramStart = url.IndexOf(key);
                int paramEnd = url.IndexOf("&", paramStart);
                if (paramEnd == -1)
                    paramEnd = url.Length;
                param = url.Substring(paramStart, paramEnd - paramStart).Split("=")[1];
            }
            return param;
        }

        private static string GetWordParameter(this string[] parameters)
        {
            return GetParameterByKey(parameters, "word");
        }


        public static void FormDynamicLink(string pageType, string parameters, string socialTitle, string socialDescription, IOnCompleteListener onComplete)
        {
            // The long link uses the same prefix as webPageScheme. When it comes back into the
            // app, IsDeepLink accepts it and GetPageFromUrl reads pageType as the page name.
            string link = $"https://dictionary.example/{pageType}?{parameters}";
            var parameterUri = new System.Uri(link);
            DynamicLink.SocialMetaTagParameters socialMetaTagParameters =
                new DynamicLink.SocialMetaTagParameters.Builder()
                .SetImageUrl(Uri.Parse("http://media.example/img/Lotus_Dark.png"))
                .SetTitle(socialTitle)
                .SetDescription(socialDescription)
            .Build();

            var iosParams = new DynamicLink.IosParameters.Builder("ua.dramenex.ixvalia").Build();

            // Builds the full long link with Android, iOS and social preview parameters; a second
            // builder below then requests a shortened form of it.
            var dynamicLink = FirebaseDynamicLinks.Instance.CreateDynamicLink()
                .SetLink(Uri.Parse(parameterUri.AbsoluteUri))
                .SetDomainUriPrefix("https://links.example")
                .SetAndroidParameters(new DynamicLink.AndroidParameters.Builder("dramenex.IxvaLiaPro").Build())
                .SetIosParameters(iosParams)
                .SetSocialMetaTagParameters(socialMetaTagParameters)
                .BuildDynamicLink();

            // Shortening runs asynchronously, and its result or failure arrives only through
            // onComplete's task.
            FirebaseDynamicLinks
                  .Instance
                  .CreateDynamicLink()
                  .SetLongLink(dynamicLink.Uri)
                  .BuildShortDynamicLink().AddOnCompleteListener(onComplete);
        }

        public static void ShareDynamicLink(Activity context, Uri data)
        {
            Intent shareIntent = new Intent(Intent.ActionSend);
            shareIntent.SetType("text/plain");
            shareIntent.PutExtra(Intent.ExtraSubject, "Share");
            shareIntent.PutExtra(Intent.ExtraText, data.ToString());
            var chooser = Intent.CreateChooser(shareIntent, "Share");
            // The request code lets the calling activity recognise, in its result callback, that
            // it is returning from the share chooser.
            context.StartActivityForResult(chooser, ShareServiceExtension.POP_TO_ROOT_ON_RESULT);
        }

        private static string GetGenderParameter(this string[] parameters)
        {
            return GetParameterByKey(parameters, "gender");
        }

        private static string GetVerbGroupParameter(this string[] parameters)
        {
            return GetParameterByKey(parameters, "group");
        }

        private static SanConjugationTypeLatin GetVerbConjugationParameter(this string[] parameters)
        {
            return ParseConjugationType(GetParameterByKey(parameters, "type"));
        }

        private static SanConjugationTypeLatin GetVerbConjugationParameter(this string url)
        {
            return ParseConjugationType(GetParameterByKey(url, "type"));
        }

        /// <summary>
        /// Only the first letter is upper-cased before the case-sensitive parse, so "normal"
        /// becomes "Normal"; the rest of the text must already match the enum name's casing.
        /// </summary>
        private static SanConjugationTypeLatin ParseConjugationType(string type)
        {
            if (!string.IsNullOrEmpty(type) && type.Length > 0)
            {
                string conjugation = type[0].ToString().ToUpper() + type.Remove(0, 1);
                Enum.TryParse(typeof(SanConjugationTypeLatin), conjugation, out var result);
                if (result is SanConjugationTypeLatin conjugationType)
                    return conjugationType;
            }
            // Empty or unparsable types fall back to Normal.
            return SanConjugationTypeLatin.Normal;
        }
    }
}
