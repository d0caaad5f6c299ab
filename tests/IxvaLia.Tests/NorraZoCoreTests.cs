/*
 * Unit tests for NorraZo.Core: transliteration between Devanagari and Latin, the attributed
 * article text with dictionary titles, highlights and tooltips, the DependencyService locator, and
 * how RestService turns replies, reauthorization and send failures into results. The REST tests
 * subclass RestService to aim its base URL at loopback addresses and to replace its logger, HTTP
 * handler and unauthorized hook. GetFromListener serves one real reply from an HttpListener on a
 * random port, while UnauthorizedOnceHandler answers inside the process with no network at all.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NorraZo.Core;
using NorraZo.Core.Interfaces.Services;
using NorraZo.Core.Models;
using NorraZo.Core.Services;
using Xunit;

namespace IxvaLia.Tests
{
    public class NorraZoCoreTests
    {
        [Fact]
        public void TransliterationGoesBothWays()
        {
            Assert.Equal("agni", "अग्नि".ToTranscription());
            Assert.Equal("अग्नि", "agni".ToDevanagari());
            // A round trip through both directions gives back the input.
            Assert.Equal("deva", "deva".ToDevanagari().ToTranscription());
        }

        [Fact]
        public void LineTranscriptionVelarNasalBecomesDevanagari()
        {
            // The Latin letter f becomes the velar nasal ङ् before ग.
            Assert.Equal("अङ्ग", "afga".ToDevanagari());
        }

        [Fact]
        public void AttributedTranslationsTitleEachDictionaryAndHighlightTheWord()
        {
            var words = new ObservableCollection<ExtendedWord>
            {
                new ExtendedWord { Id = 1, DevaWord = "अग्नि", Origin = "Apte", Translation = "fire, sacrificial fire" },
                new ExtendedWord { Id = 2, DevaWord = "अग्नि", Origin = "spokensanskrit", Translation = "fire" },
            };
            // Each dictionary gets a title in the text, with the spokensanskrit code shown as
            // "Spoken Sanskrit"; OriginPositions is keyed by those titles in article order.
            var article = DictionaryArticlesService.GetAttributedTranslations(words, "fire", false, NorraZo.Core.SanskritScript.Devanagari);

            Assert.Contains("Apte", article.Text);
            Assert.Contains("Spoken Sanskrit", article.Text);
            Assert.Equal(new[] { "Apte", "Spoken Sanskrit" }, article.OriginPositions.Keys);
            Assert.Contains(article.Attributes, a => a.Type == AttributedPart.ColorizableParts.DictionaryTitle);
            Assert.Contains(article.Attributes, a => a.Type == AttributedPart.ColorizableParts.PaintedBackground
                && article.Text.Substring(a.StartInd, a.Length) == "fire");
        }

        [Fact]
        public void StchoupakIntensiveAbbreviationGetsOneTooltip()
        {
            var words = new ObservableCollection<ExtendedWord> { new ExtendedWord { DevaWord = "भू", Origin = "Stchoupak", Translation = "être; int. bobhavīti" } };
            var article = DictionaryArticlesService.GetAttributedTranslations(words, null, false, NorraZo.Core.SanskritScript.Devanagari);
            var tip = Assert.Single(article.Attributes, a => a.Type == AttributedPart.ColorizableParts.Tooltip);
            // The single tooltip covers " int." including its leading space.
            Assert.Equal(" int.", article.Text.Substring(tip.StartInd, tip.Length));
        }

        public interface IGreeter { string Name { get; } }
        /// <summary>
        /// The random Guid name tells instances apart, so Same and NotSame compare real identity.
        /// </summary>
        public class Greeter : IGreeter { public string Name { get; } = Guid.NewGuid().ToString(); }
        public interface ISingleGreeter : IGreeter { }
        public class SingleGreeter : Greeter, ISingleGreeter { }

        [Fact]
        public void ServiceLocatorResolvesNewOrSingleInstances()
        {
            DependencyService.RegisterType<IGreeter, Greeter>();
            // Without SingleInstance, each Resolve builds a new object.
            Assert.NotSame(DependencyService.Resolve<IGreeter>(), DependencyService.Resolve<IGreeter>());
            DependencyService.RegisterType<ISingleGreeter, SingleGreeter>().SingleInstance();
            Assert.Same(DependencyService.Resolve<ISingleGreeter>(), DependencyService.Resolve<ISingleGreeter>());
            // Registering a concrete type as its own service throws a plain Exception.
            Assert.Throws<Exception>(() => DependencyService.RegisterType<Greeter, Greeter>());
        }

        /// <summary>
        /// Logger that discards everything and returns itself for any class logger.
        /// </summary>
        class TestLogger : ILogger
        {
            public void Initialize(Assembly assembly) { }
            public ILogger GetCurrentClassLogger(string className) => this;
            public ILogger GetCurrentClassLogger(bool isBaseClass = false) => this;
            public void Info(string message) { }
            public void Warn(string message) { }
            public void Error(string message) { }
            public void Error(Exception ex) { }
            public void FatalError(string message) { }
            public void FatalError(Exception ex) { }
        }

        class LoopbackRestService : RestService
        {
            public string Address;
            /// <summary>
            /// Both base URL and API point at Address, so every request goes to the chosen loopback
            /// port.
            /// </summary>
            protected override string baseUrl => Address;
            protected override string API => Address;
            protected override ILogger Logger => new TestLogger();
        }

        class Item { public string Name { get; set; } }

        // Answers 401 to the first request and 200 to the next, reading and then disposing each
        // request's content as runtimes that dispose sent content do.
        class UnauthorizedOnceHandler : HttpClientHandler
        {
            /// <summary>
            /// Counts handled requests; only the first gets 401.
            /// </summary>
            public int Requests;
            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Every request, the retry included, must carry the serialized Item; since the
                // first content is disposed, the retry passes only if PostAsync sends the body
                // again.
                Assert.Equal("{\"Name\":\"agni\"}", await request.Content.ReadAsStringAsync());
                request.Content.Dispose();
                return Requests++ == 0 ? new HttpResponseMessage(HttpStatusCode.Unauthorized) { Content = new StringContent("") }
                    : new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{\"name\":\"deva\"}") };
            }
        }

        class ReauthorizingRestService : LoopbackRestService
        {
            public readonly UnauthorizedOnceHandler Handler = new UnauthorizedOnceHandler();
            public int Reauthorizations;
            /// <summary>
            /// Returning Handler sends every request through it instead of the network.
            /// </summary>
            protected override HttpClientHandler GetNewClientHandler() => Handler;
            protected override Task<bool> OnUnauthorized(HttpClient client, string path)
            {
                // Counts calls and returns true; the first test below then sees one retry answered
                // 200.
                Reauthorizations++;
                return Task.FromResult(true);
            }
        }

        static async Task<IResponse<Item>> GetFromListener(int status, string body)
        {
            // A random port from 20000 to 39999.
            var port = 20000 + Random.Shared.Next(20000);
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Serves one request, then yields its path and query for the check below.
            var serve = listener.GetContextAsync().ContinueWith(t =>
            {
                var ctx = t.Result;
                ctx.Response.StatusCode = status;
                var bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
                return ctx.Request.Url.PathAndQuery;
            });
            var service = new LoopbackRestService { Address = $"http://127.0.0.1:{port}/" };
            var response = await service.GetAsync<Item>("api/item", new Dictionary<string, string> { { "id", "5" } }, CancellationToken.None);
            // The query dictionary was appended to the path as ?id=5.
            Assert.Equal("/api/item?id=5", await serve);
            return response;
        }

        [Fact]
        public async Task RestServiceTurnsRepliesIntoResponses()
        {
            var ok = await GetFromListener(200, "{\"name\":\"agni\"}");
            Assert.True(ok.IsSuccess);
            Assert.Equal("agni", ok.Data.Name);

            // The error body's message and path, together with the status code, fill Error.
            var notFound = await GetFromListener(404, "{\"message\":\"Word not found\",\"path\":\"/api/item\"}");
            Assert.False(notFound.IsSuccess);
            Assert.Equal(404, notFound.Error.Status);
            Assert.Equal("Word not found", notFound.Error.Message);
            Assert.Equal("/api/item", notFound.Error.Path);

            // A 200 whose body is not JSON still fails, with ErrorType "Json Exception".
            var broken = await GetFromListener(200, "<html>");
            Assert.False(broken.IsSuccess);
            Assert.Equal("Json Exception", broken.Error.ErrorType);
        }

        [Fact]
        public async Task PostReauthorizesOnlyWhenAskedAndResendsItsBody()
        {
            // Port 9 is never contacted: the handler answers inside the process.
            var service = new ReauthorizingRestService { Address = "http://127.0.0.1:9/" };
            var retried = await service.PostAsync<Item>("api/item", null, new Item { Name = "agni" }, null, CancellationToken.None);
            Assert.True(retried.IsSuccess);
            Assert.Equal("deva", retried.Data.Name);
            Assert.Equal(1, service.Reauthorizations);

            service = new ReauthorizingRestService { Address = "http://127.0.0.1:9/" };
            // With reauthorize false the 401 is returned as is, after a single request and no hook
            // call.
            var refused = await service.PostAsync<Item>("api/item", null, new Item { Name = "agni" }, null, CancellationToken.None, reauthorize: false);
            Assert.Equal(HttpStatusCode.Unauthorized, refused.Code);
            Assert.Equal(0, service.Reauthorizations);
            Assert.Equal(1, service.Handler.Requests);
        }

        [Fact]
        public async Task PostThatFailsBeforeSendingFaultsItsTask()
        {
            var service = new LoopbackRestService { Address = "http://127.0.0.1:9/" };
            var post = service.PostAsync<Item>("api/item", null, new Item { Name = "agni" }, new[] { new Cookie("session", "1", "/", "example.com") }, CancellationToken.None);
            // Racing against a 10-second delay makes a hung task fail the assertion instead of
            // blocking the test.
            Assert.Same(post, await Task.WhenAny(post, Task.Delay(10000)));
            await Assert.ThrowsAsync<CookieException>(() => post);
        }
    }
}
