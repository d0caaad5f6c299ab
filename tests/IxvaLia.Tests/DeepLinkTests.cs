/*
 * Runs the Android app through the Device helper with scripts of open, wait, screen and back
 * commands, then searches the printed screens for toolbar titles and table cells. The first two
 * tests open article, declension and conjugation links, links with missing query parts, an unknown
 * page and a foreign host. The third forms short links the way the app shares them, resolves each
 * through Firebase Dynamic Links and opens the result, so sharing and opening must agree on word,
 * gender, class and type. A second class builds DeepLinkActivity directly and reports a failed
 * resolution to it; it joins the CorePages collection and resets that fixture first.
 */
using Android.Content;
using Android.Gms.Tasks;
using Android.Runtime;
using Firebase.DynamicLinks;
using IxvaLia.Core;
using IxvaLia.Core.Interfaces;
using IxvaLia.Core.Services;
using IxvaLia.Droid.Platform;
using IxvaLia.Droid.Services;
using NorraZo.Core.Services;
using Uri = Android.Net.Uri;
using Xunit;

namespace IxvaLia.Tests
{
    /// <summary>Links opened from outside the app (DeepLinkActivity, NavigationService) on the device stand-in.</summary>
    public class DeepLinkTests
    {
        [Fact]
        public void ArticleDeclensionAndConjugationLinksOpenTheirScreens()
        {
            // Each open is followed by wait and screen, so the output holds one dump for every
            // link.
            var output = Device.Run("open https://dictionary.example/articles?word=अग्नि", "wait", "screen",
                "open https://dictionary.example/declensions?word=फल&gender=n", "wait", "screen",
                "open https://dictionary.example/conjugations?word=नी&group=1", "wait", "screen");

            Assert.Contains("== WordArticlesActivity", output);
            Assert.Contains("txtToolbarTitle: TextView \"अग्नि  ◦  IxvaLia\"", output);
            Assert.Contains("txtToolbarTitle: TextView \"फल  ◦  n  ◦  IxvaLia\"", output);
            // The neuter nominative singular cell of फल.
            Assert.Contains("sing: TextView \"फलम्\"", output);
            Assert.Contains("txtToolbarTitle: TextView \"नी  ◦  cl.1  ◦  IxvaLia\"", output);
            Assert.Contains("textViewActiveSingular: TextView \"नयति\"", output);
        }

        [Fact]
        public void MissingPartsTakeTheirDefaultsAndOtherLinksLeaveTheApp()
        {
            // The declension link has no gender and the conjugation link no group; back returns
            // between them so each opens fresh.
            var output = Device.Run("open https://dictionary.example/declensions?word=अहम्", "wait", "screen", "back",
                "open https://dictionary.example/conjugations?word=नी", "wait", "screen", "back",
                "open https://dictionary.example/songs?word=नी", "wait", "open https://example.org/articles?word=नी", "wait", "screen");

            Assert.Contains("txtToolbarTitle: TextView \"मद्  ◦  a  ◦  IxvaLia\"", output);
            Assert.Contains("txtToolbarTitle: TextView \"नी  ◦  cl.1  ◦  IxvaLia\"", output);
            // An unknown page is dropped; a host outside the filters goes to the browser.
            Assert.Contains("intent android.intent.action.VIEW https://example.org/articles?word=नी", output);
            // The text after the last "== " marker is the final screen dump.
            Assert.StartsWith("== WordsSearchActivity", output.Substring(output.LastIndexOf("== ")));
        }

        /// <summary>
        /// Java-side listener that keeps the Task Firebase completes, so its result can be read
        /// after the call returns.
        /// </summary>
        sealed class Completion : Java.Lang.Object, IOnCompleteListener
        {
            public Task Task;
            public void OnComplete(Task task) => Task = task;
        }

        [Fact]
        public void SharedLinksResolvedThroughFirebaseLeadBackToTheSameWordGenderClassAndType()
        {
            // The short links the app shares (articles through LinkService, declensions and conjugations as ConjugationPage
            // forms them), then what Firebase hands back for each, as the pending dynamic-link path reads it.
            AppSetup.Setup();
            DependencyService.RegisterType<IDeepLinkExtension, DeepLinkExtension>();
            // LinkService returns a task; .Result blocks until the short link is formed.
            var article = LinkService.FormDynamicLink("articles", "word=अग्नि&highlight=अग्नि", "title", "description").Result;
            var declension = new Completion();
            // NavigationService reports through the Completion listener instead of a returned
            // task.
            NavigationService.FormDynamicLink("declensions", "word=देव&gender=f", "title", "description", declension);
            var conjugation = new Completion();
            NavigationService.FormDynamicLink("conjugations", "word=नी&group=1&type=causative", "title", "description", conjugation);
            // Resolve hands Firebase a VIEW intent for the short link and returns the long link it
            // resolves to.
            string Resolve(string link) =>
                ((PendingDynamicLinkData)FirebaseDynamicLinks.Instance.GetDynamicLink(new Intent(Intent.ActionView, Uri.Parse(link))).Result).Link.ToString();

            Assert.StartsWith("https://links.example/", article.ToString());
            var output = Device.Run("open " + Resolve(article.ToString()), "wait", "screen",
                "open " + Resolve(declension.Task.Result.JavaCast<IShortDynamicLink>().ShortLink.ToString()), "wait", "screen",
                "open " + Resolve(conjugation.Task.Result.JavaCast<IShortDynamicLink>().ShortLink.ToString()), "wait", "screen");

            Assert.Contains("txtToolbarTitle: TextView \"अग्नि  ◦  IxvaLia\"", output);
            // Gender f on देव opens the feminine table, titled देवा.
            Assert.Contains("txtToolbarTitle: TextView \"देवा  ◦  f  ◦  IxvaLia\"", output);
            Assert.Contains("txtToolbarTitle: TextView \"नी  ◦  cl.1  ◦  IxvaLia\"", output);
            Assert.Contains("textViewActiveSingular: TextView \"नाययति\"", output); // the causative the link names
        }
    }

    /// <summary>DeepLinkActivity as Firebase calls it back; with the core pages' test doubles, since the message goes through MessageService.</summary>
    [Collection("CorePages")]
    public class DeepLinkResolutionTests
    {
        public DeepLinkResolutionTests(CorePagesFixture app) => app.Reset();

        [Fact]
        public void AFailedDynamicLinkResolutionStillFinishesTheLinkScreen()
        {
            // Firebase reports a link it cannot resolve, for example with no network, through OnFailure.
            var activity = new IxvaLia.Droid.Pages.DeepLinkActivity();

            // No link comes back here, only the exception.
            activity.OnFailure(new Java.Lang.Exception("Network is unreachable"));

            // IsFinishing shows the activity closed itself although it had nothing to open.
            Assert.True(activity.IsFinishing);
        }
    }
}
