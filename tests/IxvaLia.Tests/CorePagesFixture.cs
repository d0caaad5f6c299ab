using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IxvaLia.Core;
using IxvaLia.Core.Interfaces;
using IxvaLia.Core.Pages;
using NorraZo.Core.Interfaces.Services;
using NorraZo.Core.Services;
using Plugin.Connectivity;
using Plugin.Settings;
using Xunit;
using MessageService = IxvaLia.Core.Services.MessageService;
using IMessageExtension = IxvaLia.Core.Interfaces.IMessageExtension;

// Settings, environment and the service locator are process-wide: no test class runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxvaLia.Tests
{
    [CollectionDefinition("CorePages")]
    public class CorePagesCollection : ICollectionFixture<CorePagesFixture> { }

    /// <summary>Starts the dictionary server stand-in once and registers what 002's SanApp registers, with test doubles.</summary>
    public class CorePagesFixture : IDisposable
    {
        readonly IDisposable server;
        /// <summary>
        /// Holds one settings file per Reset and is deleted with its contents in Dispose.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory("ixvalia-pages-").FullName;
        public string Api { get; }
        /// <summary>
        /// The same list is handed to TestMessages, so every toast it receives appears here; Said
        /// and Forget lock it, as TestMessages does when adding.
        /// </summary>
        public List<string> Messages { get; } = new List<string>(); // toasts, as the device would show them

        public CorePagesFixture()
        {
            var port = FreePort();
            server = DictionaryServer.Server.Start(port);
            Api = $"http://127.0.0.1:{port}/";
            AppSetup.Setup();
            DependencyService.RegisterType<IDeviceInfo, TestDevice>();
            DependencyService.RegisterType<IMessageExtension>(new TestMessages(Messages)).SingleInstance();
            DependencyService.RegisterType<IExceptionService>(new TestExceptions()).SingleInstance();
            // LinkService takes its link extension once, when first used; the app's own, as SanApp registers it.
            DependencyService.RegisterType<IDeepLinkExtension, IxvaLia.Droid.Platform.DeepLinkExtension>();
        }

        /// <summary>Fresh settings file, the server address, online, no toasts yet.</summary>
        public void Reset()
        {
            // A new file name per call, a GUID in N format, means no setting from an earlier test
            // is carried over.
            Environment.SetEnvironmentVariable("IXVALIA_SETTINGS", Path.Combine(folder, Guid.NewGuid().ToString("N") + ".json"));
            CrossSettings.Current = new SettingsImplementation();
            Settings.FirstLaunch = false;
            Environment.SetEnvironmentVariable("IXVALIA_API", Api);
            CrossConnectivity.Current.IsConnected = true;
            Forget();
        }

        /// <summary>No toasts yet; the same text may show again at once (MessageService holds back a repeat for 3 s).</summary>
        public void Forget()
        {
            // The empty text goes through MessageService's own repeat check; any toast it produces
            // through TestMessages is removed by the Clear that follows, which is why clearing
            // comes second.
            MessageService.ShowMessage("", true);
            lock (Messages)
                Messages.Clear();
        }

        public bool Said(string message)
        {
            lock (Messages)
                return Messages.Contains(message);
        }

        /// <summary>Pages load in the background and tell through their status properties.</summary>
        public static void Until(Func<bool> done)
        {
            // Polls every 20 ms for up to 15 s of wall-clock time; the final assertion checks done
            // once more, so a condition that became true at the deadline still passes.
            var end = DateTime.Now.AddSeconds(15);
            while (!done() && DateTime.Now < end)
                Thread.Sleep(20);
            Assert.True(done(), "the page did not finish in time");
        }

        // The pages driven as 002's activities drive them, waiting until the page has loaded.
        public static string[] Names(WordsSearchPage page) => page.WordsSet.WordsList.Select(i => i.Name).ToArray();

        public static void Type(WordsSearchPage page, string text)
        {
            page.SearchRequest = text;
            Until(() => page.WordsLoadStatus != null && !page.IsLoading);
        }

        public static WordArticlesPage Open(WordArticlesPage page)
        {
            page.LoadFormsAndTranslations();
            // The origin forms status is awaited only when the page says it needs forms; otherwise
            // it may stay null.
            Until(() => page.LoadArticlesStatus != null && page.LoadVerbGroupsStatus != null
                && (!page.NeedToLoadForms || page.LoadOriginFormsStatus != null) && !page.IsLoading);
            return page;
        }

        public static ConjugationPage Conjugate(string verb, int group)
        {
            var page = new ConjugationPage(verb, group);
            page.GetConjugations();
            Until(() => page.ConjugationLoadStatus != null && !page.IsLoading);
            return page;
        }

        public static int FreePort()
        {
            // Binding to port 0 lets the system pick a free port, which is read back and released
            // so that a server can bind it next.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>A server that answers every request with this status and body, until disposed.</summary>
        public static IDisposable Failing(int status, string body, out string address)
        {
            var port = FreePort();
            address = $"http://127.0.0.1:{port}/";
            var listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            // The background thread answers requests until the listener stops; once the returned
            // listener is disposed, GetContext throws, the catch swallows the exception and
            // IsListening ends the loop.
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        var context = listener.GetContext();
                        context.Response.StatusCode = status;
                        var bytes = Encoding.UTF8.GetBytes(body);
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(folder, true);
        }

        class TestDevice : IDeviceInfo
        {
            /// <summary>
            /// Four parts of at most two digits each, the shape the Enigma tests accept as a valid
            /// version.
            /// </summary>
            public string AppVersion => "1.4.2.0";
            public string DeviceId => "test";
            public string AppId => "test";
        }

        class TestMessages : IMessageExtension
        {
            readonly List<string> messages;
            public TestMessages(List<string> messages) { this.messages = messages; }
            public void ShowMessage(string message) => ShowMessage(null, message, MessageService.MessageDuration.Short);
            public void ShowMessage(BasePage context, string message) => ShowMessage(context, message, MessageService.MessageDuration.Short);
            /// <summary>
            /// Both shorter overloads end here; context and duration are ignored, and only the text
            /// is recorded, under the list's lock.
            /// </summary>
            public void ShowMessage(BasePage context, string message, MessageService.MessageDuration duration)
            {
                lock (messages)
                    messages.Add(message);
            }
            public void Dispose() { }
        }

        class TestExceptions : IExceptionService
        {
            /// <summary>
            /// Reported exceptions are dropped.
            /// </summary>
            public void HandleException(Exception exception, Dictionary<string, string> parameters = null) { }
            public void HandleException(string errorMessage, Dictionary<string, string> parameters = null) { }
            public void Init() { }
        }
    }
}
