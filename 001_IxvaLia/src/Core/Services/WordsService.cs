/*
 * Wraps the dictionary backend's HTTP endpoints for search, word articles, grammar, declension and
 * conjugation. Most methods build a query-parameter dictionary and turn the comma-separated
 * dictionaries string into an "origin" filter with the "unlisted," token removed. They then hand
 * the request to RestService.GetAsync; search results also get a non-null Data stamped with the
 * query text. GetSorteredWord is a static helper that reorders returned words by the user's
 * dictionary order. GetVerbGroupsOld calls the server with its own HttpClient and parses the JSON
 * itself, while GetVerbGroups does the same group parsing on a RestService response.
 */
using ModernHttpClient;
using Newtonsoft.Json;
using Plugin.Connectivity;
using IxvaLia.Core.Models;
using NorraZo.Core;
using NorraZo.Core.Interfaces.Services;
using NorraZo.Core.Models;
using NorraZo.Core.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace IxvaLia.Core.Services
{
    public class WordsService : BaseNetworkService
    {
        const string GetWordsMethod = "api/words/";
        const string GetWordsListMethod = "api/vocabulary/find";
        const string GetAnotherWordMethod = "api/words/random/translations";

        const string GetDeclensionsMethod = "noun-declension/";
        const string GetBaseFormsMethod = "api/grammar/";
        const string GetConjugationMethod = "verb-conjugation-deva/";
        const string GetConjugationFullMethod = "verb/";


        /// <summary>
        /// Read fresh from the connectivity plugin on every access; it is not cached.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return CrossConnectivity.Current.IsConnected;
            }
        }

        /// <summary>
        /// A null mode is sent as an empty string. The origin filter is added only when
        /// dictionaries has non-whitespace content.
        /// </summary>
        public async Task<IResponse<WordsSet>> GetWordsList(string request, string dictionaries, int page, int pageVolume, string mode, CancellationToken cancellationToken)
        {
            var param = new Dictionary<string, string>
            {
                {"word", request},
                {"pnum", $"{page}" },
                {"psize", $"{pageVolume}" },
                {"mode", mode ?? ""}
            };

            if (!string.IsNullOrWhiteSpace(dictionaries))
            {
                param.Add("origin", dictionaries ?? "");
            }

            var response = await RestService.GetAsync<WordsSet>(GetWordsListMethod, param, cancellationToken, true);

            // A null Data is replaced by an empty WordsSet, so callers can always read Request and
            // match a response to the query that produced it.
            if (response != null)
            {
                (response.Data = response.Data ?? new WordsSet()).Request = request;
            }
            return response;
        }

        /// <summary>
        /// isStrictSearch is sent as lowercase "true" or "false". The request text becomes the
        /// final path segment after api/words/. dictionaries must not be null, because Equals and
        /// Replace are called on it directly.
        /// </summary>
        public async Task<IResponse<WordsSet>> GetWordsForTranslation(string request, bool isStrictSearch, bool translationSearch, int page, int pageVolume, string dictionaries, CancellationToken cancellationToken)
        {
            var param = new Dictionary<string, string>
            {
                {"exact", isStrictSearch.ToString().ToLower() },
                {"pnum", $"{page}" },
                {"psize", $"{pageVolume}" }
            };

            // A value of exactly "unlisted," means no origin filter is sent. Otherwise the token
            // is removed, so "Apte,unlisted,Wilson," becomes "Apte,Wilson,".
            if (!dictionaries.Equals("unlisted,"))
            {
                var filteredOrigins = dictionaries.Replace("unlisted,", "");
                if (!string.IsNullOrWhiteSpace(filteredOrigins))
                {
                    param.Add("origin", filteredOrigins);
                }
            }

            if (translationSearch)
            {
                param.Add("translationSearch", "true");
            }

            var response = await RestService.GetAsync<WordsSet>
                (
                GetWordsMethod + request, param, cancellationToken, true
                );

            if (response != null)
            {
                (response.Data = response.Data ?? new WordsSet()).Request = request;
            }
            return response;
        }

        /// <summary>
        /// Before splitting, "Macdonell" in the order is renamed to "Macdonell2" to match the
        /// origin the server returns. For example, "Apte,Macdonell" becomes ["Apte","Macdonell2"].
        /// Words are emitted group by group in that order and sorted by Language inside each group.
        /// Words whose Origin is not in the order are dropped unless the unlisted branch below
        /// runs.
        /// </summary>
        public static ObservableCollection<Word> GetSorteredWord(ObservableCollection<Word> unsortedWords, string dictionariesOrder, bool includeUnlisted = false)
        {
            string[] order = dictionariesOrder.Replace("Macdonell", "Macdonell2").Split(',');

            var ret = new ObservableCollection<Word>();

            foreach (var dictionary in order)
            {
                var sortedWords = unsortedWords.Where(i => i.Origin.Equals(dictionary)).OrderBy(i => i.Language);
                foreach (var word in sortedWords)
                {
                    // This changes the Origin of the caller's Word objects, so "Macdonell2"
                    // entries leave here labelled "Macdonell".
                    word.Origin = word.Origin.Replace("Macdonell2", "Macdonell");
                    ret.Add(word);

                }
            }

            // Runs only when the caller asks for unlisted words and test dictionaries are enabled
            // in Settings. Leftover words are grouped by Origin in the order those origins first
            // appear, and each group is sorted by Language.
            if (includeUnlisted && Settings.IsTestDictionaries)
            {
                var unlistedWords = unsortedWords.Where
                        (i => !ret.Contains(i)).ToList();
                var unlistedDictionaries = unlistedWords.Select(i => i.Origin).Distinct().ToArray();
                for (int index = 0; index < unlistedDictionaries.Length; index++)
                {
                    var dictionary = unlistedDictionaries[index];
                    var unlistedSortedWords = unlistedWords.Where(i => i.Origin.Equals(dictionary)).OrderBy(i => i.Language);
                    foreach (var word in unlistedSortedWords)
                        ret.Add(word);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns null when RestService returns null. Otherwise Data is defaulted to an empty
        /// FullWordsSet and stamped with the requested name.
        /// </summary>
        public async Task<IResponse<FullWordsSet>> GetGrammar(string name, CancellationToken cancellationToken)
        {
            var response = await RestService.GetAsync<FullWordsSet>(GetBaseFormsMethod + name, cancellationToken, true);
            if (response != null)
            {
                (response.Data = response.Data ?? new FullWordsSet()).Request = name;
                response.Error = response?.Error;
                return response;
            }
            return null;
        }

        internal async Task<IResponse<Declension>> GetDeclension(string word, string gender, CancellationToken cancellationToken)
        {
            // Path shape is noun-declension/{word}/{gender}/, including the trailing slash.
            var response = await RestService.GetAsync<Declension>(GetDeclensionsMethod + word + "/" + gender + "/" , cancellationToken, true);
            return response;
        }

		internal async Task<IResponse<ObservableCollection<ConjugationList>>> GetConjugation(string word, int group, SanConjugationTypeLatin conjType, CancellationToken cancellationToken)
		{
            // "classes" carries the numeric group and "conjugations" carries the enum member name
            // in lowercase.
            var param = new Dictionary<string, string>
            {
                {"classes", $"{group}" },
                {"conjugations", conjType.ToString().ToLower() ?? "" }
            };
            return await RestService.GetAsync<ObservableCollection<ConjugationList>>
                (GetConjugationFullMethod + word, param, cancellationToken, true);
		}

        /// <summary>
        /// True only when all six dictionary flags in Settings are on; any single flag that is off
        /// makes it false.
        /// </summary>
        public bool IsAllDictionaries
        {
            get
            {
                if (!Settings.IsMonier || !Settings.IsMcDonell || !Settings.IsApte
                    || !Settings.IsSpokenSanskrit || !Settings.IsKocherhina || !Settings.IsWilson)
                    return false;
                else return true;
            }
        }

        /// <summary>
        /// Sends the same request as GetWordArticles. The id goes both into the path and into the
        /// "id" query parameter, and "unlisted," is removed before the origin filter is built.
        /// </summary>
        public async Task<IResponse<ObservableCollection<Word>>> GetWordOld(string idOrName, string dictionaries, CancellationToken cancellationToken)
        {
            var param = new Dictionary<string, string>
            {
                { "id", idOrName },
            };
            var filteredOrigins = dictionaries.Replace("unlisted,", "");
            if (!string.IsNullOrWhiteSpace(filteredOrigins))
            {
                param.Add("origin", filteredOrigins);
            }
            return await RestService.GetAsync<ObservableCollection<Word>>
                (GetWordsMethod + idOrName + "/translations", param, cancellationToken, true);
        }

        public async Task<IResponse<ObservableCollection<Word>>> GetWordArticles(string idOrName, string dictionaries, CancellationToken cancellationToken)
        {
            var param = new Dictionary<string, string>
            {
                { "id", idOrName },
            };
            var filteredOrigins = dictionaries.Replace("unlisted,", "");
            if (!string.IsNullOrWhiteSpace(filteredOrigins))
            {
                param.Add("origin", filteredOrigins);
            }
            return await RestService.GetAsync<ObservableCollection<Word>>
                (GetWordsMethod + idOrName + "/translations", param, cancellationToken, true);
        }

        /// <summary>
        /// Asks the random-translations endpoint for a word. The only parameter is the origin
        /// filter, and it is left out when nothing remains after "unlisted," is removed.
        /// </summary>
        public async Task<IResponse<FullWordsSet>> GetAnotherWord(string dictionaries, CancellationToken cancellationToken)
        {
            var param = new Dictionary<string, string>
            {
                };
            var filteredOrigins = dictionaries.Replace("unlisted,", "");
            if (!string.IsNullOrWhiteSpace(filteredOrigins))
            {
                param.Add("origin", filteredOrigins);
            }
            return await RestService.GetAsync<FullWordsSet>
                (GetAnotherWordMethod, param, cancellationToken, true);
        }

        public async Task<string[]> GetVerbGroupsOld(string word, CancellationToken cancellationToken)
        {
            // Bypasses RestService and builds its own client passed through Enigma.Secure, so any
            // handling that RestService applies does not happen here.
            using (var client = Enigma.Secure(new HttpClient(new NativeMessageHandler())))
            {
                var url = $"https://words.example/verb/{word}";
                var response = await client.GetAsync(new Uri(url), cancellationToken);

                var ret = await response.Content.ReadAsStringAsync();
                // An empty body or an empty JSON array means the word has no conjugation data, and
                // the method returns null.
                if (string.IsNullOrEmpty(ret) || (ret.Equals("[]")))
                {
                    return null;
                }

                // Any body that contains "timestamp" is treated as a server error object. Its
                // message and path are reported to the exception service and the method returns
                // null.
                if (ret.Contains("timestamp"))
                {
                    var err = JsonConvert.DeserializeObject<Error>(ret);
                    DependencyService.Resolve<IExceptionService>().HandleException(new Exception(err.Message + " in " + err.Path));
                    return null;
                }

                var list = JsonConvert.DeserializeObject<ObservableCollection<ConjugationList>>(ret);
                // The comma-separated Groups strings are flattened and empty entries are skipped.
                // For example, "1,10" and "4" give ["1","10","4"] as strings, unsorted. If no
                // entry has Groups, the result is null.
                if (list.Any(i => !string.IsNullOrEmpty(i.Groups)))
                {
                    return list.Where(i => !string.IsNullOrEmpty(i.Groups))
                        .SelectMany(i => i.Groups.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        .ToArray<string>();
                }
                return null;
            }
        }

        /// <summary>
        /// Uses the same verb endpoint as GetConjugation, but without query parameters.
        /// </summary>
        public async Task<IResponse<int[]>> GetVerbGroups(string word, CancellationToken cancellationToken)
        {
            var response = await RestService.GetAsync<ObservableCollection<ConjugationList>>(GetConjugationFullMethod + word, cancellationToken, true);
            int[] ret = null;
            if (response?.Data != null)
            {
                if (response.Data.Any(i => !string.IsNullOrEmpty(i.Groups)))
                {
                    // Each group token must parse as an int or int.Parse throws. The values are
                    // sorted numerically, so "10,1" and "4" give [1,4,10].
                    ret = response.Data.Where(i => !string.IsNullOrEmpty(i.Groups))
                        .SelectMany(i => i.Groups.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        .ToArray<string>().Select(i => int.Parse(i)).OrderBy(i => i).ToArray<int>();
                }
            }
            // A new response is built around the parsed array, with Code, IsSuccess and Error
            // copied from the server response. Data stays null when the response had no data or no
            // groups.
            return new BaseResponse<int[]>
            {
                Data = ret,
                Code = response.Code,
                IsSuccess = response.IsSuccess,
                Error = response.Error
            };
        }
    }
}
