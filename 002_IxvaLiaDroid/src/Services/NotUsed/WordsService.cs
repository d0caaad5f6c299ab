/*
 * Wraps HTTP GET calls to a dictionary web API: word search, vocabulary lookup, grammar, noun
 * declension, verb groups and conjugations, a random word, and the translations of one word. Each
 * call builds a new HttpClient on a native message handler and adds the same five headers: app
 * version, a fresh key from GenerateKey, the Lite/PRO label, the device serial and the Android id.
 * Bodies are read as text and deserialized with Json.NET. In most calls, a body containing
 * "timestamp" is treated as an error reply and an empty result is returned instead. Helpers turn
 * the dictionary flags in Core.Settings into an origin list and reorder words by a given
 * dictionary order.
 */
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Hardware.Fingerprints;
using Android.Net;
using Android.OS;
using Android.Telephony;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Java.Security;
using Newtonsoft.Json;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;
using IxvaLia.Droid.Platform;
using NorraZo.Core;
using NorraZo.Core.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace IxvaLia.Droid.Services.NotUsed
{
    public class WordsService
    {
        /// <summary>
        /// Read once when the type is first used. Paths are appended directly to this base, so it
        /// must end with "/" (for example base + "api/grammar/" + name).
        /// </summary>
        static readonly string API = System.Environment.GetEnvironmentVariable("IXVALIA_API") ?? "http://203.0.113.10:8593/";
        const string GetWordsMethod = "api/words/";
        const string GetWordsListMethod = "api/vocabulary/find";
        const string GetAnotherWordMethod = "api/words/random/translations";
        const string GetDeclensionsMethod = "noun-declension/";
        const string GetBaseFormsMethod = "api/grammar/";
        const string GetConjugationMethod = "verb-conjugation-deva/";
        const string GetConjugationFullMethod = "verb/";

        static ObservableCollection<Word> currentWord;

        public static event EventHandler WordLoaded;

        /// <summary>
        /// Reads the live network state from the Connectivity plugin on every access. None of the
        /// request methods below check it.
        /// </summary>
        public bool IsConnected => Plugin.Connectivity.CrossConnectivity.Current.IsConnected;
        /// <summary>
        /// Creates a new DeviceInfo on every read. Each request reads this value twice for
        /// GenerateKey and once for the version header.
        /// </summary>
        string AppVersion => new DeviceInfo().AppVersion;
        /// <summary>
        /// Sent as the "application" header. Lite builds send the short label, and every other
        /// VersionType sends the PRO label.
        /// </summary>
        string VersionType => VersionManager.VersionType == SanVersionType.Lite ? "IxvaLia" : "IxvaLia PRO";

        public string DeviceId => new DeviceInfo().DeviceId;
        /// <summary>
        /// Reads DeviceInfo.AppId rather than DeviceId. Both values are sent, as separate headers.
        /// </summary>
        public string AndroidId => new Droid.Platform.DeviceInfo().AppId;

        /// <summary>
        /// Pages through search results, 21 per page. The dictionaries argument must not be null,
        /// because Equals and Replace are called on it. The returned set's Request comes from the
        /// JSON, or from the "word-sent" header when that header is present.
        /// </summary>
        public async Task<WordsSet> GetWords(string request, bool isStrictSearch, bool translationSearch, int page, string dictionaries, CancellationToken cancellationToken)
        {
            try
            {
                using (var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    client.DefaultRequestHeaders.Add("version", AppVersion);
                    client.DefaultRequestHeaders.Add("key", GenerateKey());
                    client.DefaultRequestHeaders.Add("application", VersionType);
                    client.DefaultRequestHeaders.Add("serialnumber", DeviceId);
                    client.DefaultRequestHeaders.Add("androidId", AndroidId);

                    var parameters = new Dictionary<string, string>();
                    // bool.ToString gives "True"/"False", so it is lowercased to "true"/"false".
                    parameters.Add("exact", isStrictSearch.ToString().ToLower());
                    parameters.Add("pnum", $"{page}");
                    parameters.Add("psize", "21");
                    // If dictionaries is exactly "unlisted,", no origin is sent. Otherwise the
                    // token is removed: "unlisted,Apte,Monier," becomes origin "Apte,Monier,". A
                    // string that is only whitespace after removal also sends no origin.
                    if (!dictionaries.Equals("unlisted,"))
                    {
                        var originsString = dictionaries.Replace("unlisted,", "");
                        if (!string.IsNullOrWhiteSpace(originsString))
                            parameters.Add("origin", originsString);
                    }
                    if (translationSearch)
                        parameters.Add("translationSearch", "true");

                    // FormUrlEncodedContent is used only to produce the encoded query string, for
                    // example exact=false&pnum=2&psize=21. The request text itself goes into the
                    // path unencoded.
                    var paramString = await new FormUrlEncodedContent(parameters).ReadAsStringAsync();
                    var response = await client.GetAsync(new System.Uri($"{API}api/words/{request}?{paramString}"), cancellationToken);
                    var content = await response.Content.ReadAsStringAsync();

                    // Starts with the search term so that callers still get Request back when the
                    // body is an error reply and is not deserialized.
                    var list = new WordsSet { Request = request };

                    if (!content.Contains("timestamp"))
                        list = JsonConvert.DeserializeObject<WordsSet>(content);

                    // The server may report the word it actually searched in a URL-encoded
                    // "word-sent" header. That value is decoded as UTF-8 and replaces Request.
                    if (response.Headers.Any(i => i.Key == "word-sent"))
                    {
                        var wordSent = response.Headers.First(i => i.Key == "word-sent").Value.First();
                        list.Request = Java.Net.URLDecoder.Decode(wordSent, "UTF-8");
                    }
                    return list;
                }
            }
            catch (Exception e)
            {
                // Every failure, including cancellation through cancellationToken, reaches the
                // caller.
                throw e;
            }
        }

        /// <summary>
        /// Vocabulary lookup, 30 per page, with a caller-chosen mode. Unlike GetWords, the word and
        /// origin are escaped with Uri.EscapeDataString, and dictionaries is passed on unchanged,
        /// "unlisted," included. A null or blank dictionaries value sends no origin.
        /// </summary>
        internal async Task<WordsSet> GetWordsList(string request, string dictionaries, int page, string mode, CancellationToken cancellationToken)
        {
            try
            {
                using (var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    client.DefaultRequestHeaders.Add("version", AppVersion);
                    client.DefaultRequestHeaders.Add("key", GenerateKey());
                    client.DefaultRequestHeaders.Add("application", VersionType);
                    client.DefaultRequestHeaders.Add("serialnumber", DeviceId);
                    client.DefaultRequestHeaders.Add("androidId", AndroidId);

                    var paramString = $"?word={System.Uri.EscapeDataString(request)}&pnum={page}&psize={30}&mode={mode}";
                    if (!string.IsNullOrWhiteSpace(dictionaries))
                        paramString += $"&origin={System.Uri.EscapeDataString(dictionaries)}";

                    var response = await client.GetAsync(new System.Uri($"{API}api/vocabulary/find{paramString}"), cancellationToken);
                    var content = await response.Content.ReadAsStringAsync();

                    WordsSet list = new WordsSet();

                    if (!content.Contains("timestamp"))
                        list = JsonConvert.DeserializeObject<WordsSet>(content);

                    // Request is always reset to the caller's term after deserialization. A
                    // "word-sent" header can still override it afterwards.
                    list.Request = request;
                    if (response.Headers.Any(i => i.Key == "word-sent"))
                    {
                        var wordSent = response.Headers.First(i => i.Key == "word-sent").Value.First();
                        list.Request = Java.Net.URLDecoder.Decode(wordSent, "UTF-8");
                    }

                    return list;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Fetches the full grammar set for one name. Request is always overwritten with that name,
        /// whether the body was parsed or was an error reply. All three catch blocks rethrow, so
        /// socket errors and cancellation reach the caller as they are.
        /// </summary>
        internal async Task<FullWordsSet> GetGrammar(string name, CancellationToken cancellationToken)
        {
            try
            {
                using (var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    client.DefaultRequestHeaders.Add("version", AppVersion);
                    client.DefaultRequestHeaders.Add("key", GenerateKey());
                    client.DefaultRequestHeaders.Add("application", VersionType);
                    client.DefaultRequestHeaders.Add("serialnumber", DeviceId);
                    client.DefaultRequestHeaders.Add("androidId", AndroidId);
                    var response = await client.GetAsync(new System.Uri($"{API}api/grammar/{name}"), cancellationToken);

                    var content = await response.Content.ReadAsStringAsync();

                    var wordSet = new FullWordsSet();

                    if (!content.Contains("timestamp"))
                        wordSet = JsonConvert.DeserializeObject<FullWordsSet>(content);

                    wordSet.Request = name;

                    return wordSet;
                }
            }
            catch (Java.Net.SocketException e)
            {
                throw e;
            }
            catch (OperationCanceledException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Word and gender are sent as path segments. There is no cancellation token and no
        /// "timestamp" check, so the body goes straight to Declension deserialization.
        /// </summary>
        internal async Task<Declension> GetDeclension(string word, string gender)
        {
            using (var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
            {
                client.DefaultRequestHeaders.Add("version", AppVersion);
                client.DefaultRequestHeaders.Add("key", GenerateKey());
                client.DefaultRequestHeaders.Add("application", VersionType);
                client.DefaultRequestHeaders.Add("serialnumber", DeviceId);
                client.DefaultRequestHeaders.Add("androidId", AndroidId);
                var response = await client.GetAsync(new System.Uri($"{API}noun-declension/{word}/{gender}"));

                var content = await response.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<Declension>(content);
            }
        }

        /// <summary>
        /// Returns null when the body is empty or "[]", when it is an error reply (which is logged
        /// through EventAnalyst.TrackError), or when no entry has a Groups value. Otherwise the
        /// comma lists of all entries are flattened into one array.
        /// </summary>
        internal async Task<string[]> GetVerbGroups(string word)
        {
            using (var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
            {
                client.DefaultRequestHeaders.Add("version", AppVersion);
                client.DefaultRequestHeaders.Add("key", GenerateKey());
                client.DefaultRequestHeaders.Add("application", VersionType);
                client.DefaultRequestHeaders.Add("serialnumber", DeviceId);
                client.DefaultRequestHeaders.Add("androidId", AndroidId);
                var response = await client.GetAsync(new System.Uri($"{API}verb/{word}"));

                var content = await response.Content.ReadAsStringAsync();


                if (!string.IsNullOrEmpty(content) && !content.Equals("[]"))
                {
                    if (content.Contains("timestamp"))
                    {
                        var error = JsonConvert.DeserializeObject<Error>(content);

                        EventAnalyst.TrackError(new Exception($"{error.Message} in {error.Path}"));

                        return null;
                    }
                    var jgroups = JsonConvert.DeserializeObject<ObservableCollection<ConjugationList>>(content);

                    if (jgroups.Any(i => !string.IsNullOrEmpty(i.Groups)))
                    {
                        // Example: entries with Groups "1,4" and "10" give ["1","4","10"]. Empty
                        // pieces, as in "1,,4", are dropped. Values repeated across entries are
                        // kept.
                        return jgroups.Where(i => !string.IsNullOrEmpty(i.Groups)).SelectMany(i => i.Groups.Split(',', System.StringSplitOptions.RemoveEmptyEntries)).ToArray();
                    }
                    else
                        return null;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Requests the conjugation tables for the given classes and conjugation type. The body is
        /// deserialized without a "timestamp" check.
        /// </summary>
        internal async Task<ObservableCollection<ConjugationList>> GetCompleteConjugation(string word, string group, SanConjugationTypeLatin conjType, CancellationToken cancellationToken)
        {
            try
            {
                using (var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
                {
                    client.DefaultRequestHeaders.Add("version", AppVersion);
                    client.DefaultRequestHeaders.Add("key", GenerateKey());
                    client.DefaultRequestHeaders.Add("application", VersionType);
                    client.DefaultRequestHeaders.Add("serialnumber", DeviceId);
                    client.DefaultRequestHeaders.Add("androidId", AndroidId);

                    // For group "1,4" and Causative, the query is
                    // "?classes=1,4&conjugations=causative". Neither value is escaped.
                    var result = "?classes=" + group + "&conjugations=" + GetConjugationParameter(conjType);
                    var response = await client.GetAsync(new System.Uri($"{API}verb/{word}" + result), cancellationToken);
                    var content = await response.Content.ReadAsStringAsync();

                    return JsonConvert.DeserializeObject<ObservableCollection<ConjugationList>>(content);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Builds a new collection, not a reordered one. For each name in dictionariesOrder, it
        /// appends the words whose Origin matches that name exactly (case-sensitive), sorted by
        /// Language. Words from unlisted origins are dropped, a repeated name adds its words twice,
        /// and a word with a null Origin throws.
        /// </summary>
        internal static ObservableCollection<Word> GetSorteredWord(ObservableCollection<Word> unsortedWords, string dictionariesOrder)
        {
            // With order "Apte,Monier" and words Monier/en, Apte/ru, Apte/de, the result is
            // Apte/de, Apte/ru, Monier/en. A trailing comma adds an empty name, which only matches
            // an empty Origin.
            var dictionaries = dictionariesOrder.Split(',');

            var newOrder = new ObservableCollection<Word>();
            foreach (var dictionary in dictionaries)
            {
                var collection = unsortedWords.Where(i => i.Origin.Equals(dictionary)).OrderBy(i => i.Language);
                foreach (var w in collection)
                    newOrder.Add(w);
            }
            return newOrder;
        }

        /// <summary>
        /// Builds a comma-terminated list in a fixed order, whatever the order of the settings. For
        /// example, Monier and Apte enabled give "Monier,Apte,". Any flag that is not true adds
        /// nothing, so with all flags off the result is an empty string.
        /// </summary>
        public string GetOriginParameter()
        {
            return "" +
                (Core.Settings.IsMonier == true ? "Monier," : "") +
                (Core.Settings.IsMcDonell == true ? "MacDonell," : "") +
                (Core.Settings.IsApte == true ? "Apte," : "") +
                (Core.Settings.IsSpokenSanskrit == true ? "spokensanskrit," : "") +
                (Core.Settings.IsKocherhina == true ? "kocherhina," : "") +
                (Core.Settings.IsStchoupak == true ? "Stchoupak," : "");
        }

        /// <summary>
        /// Maps the four known conjugation types to their query words. Any other value yields an
        /// empty string, which GetCompleteConjugation then sends as an empty conjugations
        /// parameter.
        /// </summary>
        public static string GetConjugationParameter(SanConjugationTypeLatin type)
        {
            var result = "";
            switch (type)
            {
                case SanConjugationTypeLatin.Normal:
                    result = "normal";
                    break;
                case SanConjugationTypeLatin.Causative:
                    result = "causative";
                    break;
                case SanConjugationTypeLatin.Desiderative:
                    result = "desiderative";
                    break;
                case SanConjugationTypeLatin.Intensive:
                    result = "intensive";
                    break;
            }
            return result;
        }

        /// <summary>
        /// True when at least one of the six dictionary flags in Core.Settings is true.
        /// </summary>
        public bool IsAnyDictionary =>
                (Core.Settings.IsMonier == true ||
                Core.Settings.IsMcDonell == true ||
                Core.Settings.IsApte == true ||
                Core.Settings.IsSpokenSanskrit == true ||
                Core.Settings.IsKocherhina == true ||
                Core.Settings.IsStchoupak == true);

        /// <summary>
        /// Requests a random word with translations. "unlisted," is rewritten as "user,", so
        /// "unlisted,Apte," becomes origin=user,Apte,. With no origins, the URL ends in a bare "?".
        /// When the body is an error reply, an empty FullWordsSet is returned.
        /// </summary>
        internal async Task<FullWordsSet> GetAnotherWord(string dictionaries, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
            {
                client.DefaultRequestHeaders.Add("version", AppVersion);
                client.DefaultRequestHeaders.Add("key", GenerateKey());
                client.DefaultRequestHeaders.Add("application", VersionType);
                client.DefaultRequestHeaders.Add("serialnumber", DeviceId);
                client.DefaultRequestHeaders.Add("androidId", AndroidId);

                var paramString = "?";
                var originsString = dictionaries.Replace("unlisted,", "user,");

                if (!string.IsNullOrWhiteSpace(originsString))
                    paramString += "origin=" + originsString;

                var wordSet = new FullWordsSet();
                var response = await client.GetAsync(new System.Uri($"{API}api/words/random/translations{paramString}"), cancellationToken);
                var content = await response.Content.ReadAsStringAsync();

                if (!content.Contains("timestamp"))
                    wordSet = JsonConvert.DeserializeObject<FullWordsSet>(content);
                return wordSet;
            }
        }

        /// <summary>
        /// True only when all six dictionary flags are true.
        /// </summary>
        public bool IsAllDictionaries =>
                (Core.Settings.IsMonier == true && Core.Settings.IsMcDonell == true && Core.Settings.IsApte == true && Core.Settings.IsSpokenSanskrit == true && Core.Settings.IsKocherhina == true && Core.Settings.IsStchoupak == true);

        /// <summary>
        /// idOrName goes both into the path and into the "id" query parameter. The origin handling
        /// matches GetWords: "unlisted," is removed, and a blank remainder sends no origin. The
        /// body is deserialized directly, with no "timestamp" check.
        /// </summary>
        internal async Task<ObservableCollection<Word>> GetWord(string idOrName, string dictionaries, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient(new ModernHttpClient.NativeMessageHandler()))
            {
                client.DefaultRequestHeaders.Add("version", AppVersion);
                client.DefaultRequestHeaders.Add("key", GenerateKey());
                client.DefaultRequestHeaders.Add("application", VersionType);
                client.DefaultRequestHeaders.Add("serialnumber", DeviceId);
                client.DefaultRequestHeaders.Add("androidId", AndroidId);

                var parameters = new Dictionary<string, string>() { { "id", idOrName } };

                var originsString = dictionaries.Replace("unlisted,", "");
                if (!string.IsNullOrWhiteSpace(originsString))
                    parameters.Add("origin", originsString);

                var paramString = await new FormUrlEncodedContent(parameters).ReadAsStringAsync();
                var response = await client.GetAsync(new System.Uri($"{API}api/words/{idOrName}/translations?{paramString}"), cancellationToken);

                var content = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<ObservableCollection<Word>>(content);
            }
        }

        /// <summary>
        /// Called once for each request, so every request gets its own key.
        /// Enigma.GenerateAccessCode derives the code from AppVersion. Enigma.CheckCode is then
        /// called on the same version and code, and its return value is not used.
        /// </summary>
        string GenerateKey()
        {
            var code = Enigma.GenerateAccessCode(AppVersion);
            Enigma.CheckCode(AppVersion, code);
            return code;
        }
    }
}
