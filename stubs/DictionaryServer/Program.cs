// Stands in for the IxvaLia dictionary server: the GET endpoints WordsService calls, answered from data.json.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Unicode;

namespace DictionaryServer
{
    public static class Server
    {
        static readonly string[] Persons = { "प्रथम", "मध्यम", "उत्तम" };
        static readonly string[] Numbers = { "एकवचनम्", "द्विवचनम्", "बहुवचनम्" };
        static readonly string[] NumberKeys = { "singular", "dual", "plural" };
        static readonly string[] Cases = { "प्रथमा", "द्वितीया", "तृतीया", "चतुर्थी", "पञ्चमी", "षष्ठी", "सप्तमी", "सम्बोधनम्" };
        static readonly string[] CasesLatin = { "Nominative", "Accusative", "Instrumental", "Dative", "Ablative", "Genitive", "Locative", "Vocative" };
        static readonly Dictionary<string, string> Genders = new() { ["m"] = "पुंलिङ्ग", ["f"] = "स्त्रीलिङ्ग", ["n"] = "नपुंसकलिङ्ग", ["a"] = "Any" };
        static readonly Dictionary<string, string> ConjugationTypes = new(StringComparer.OrdinalIgnoreCase)
        {
            ["normal"] = "अप्रत्ययान्तधातु", ["causative"] = "णिच्", ["desiderative"] = "सन्", ["intensive"] = "यङ्"
        };

        static void Main(string[] args)
        {
            using var app = Start(args.Length > 0 ? int.Parse(args[0]) : 8593);
            app.WaitForShutdown();
        }

        /// <summary>Starts the server on http://127.0.0.1:{port}; dispose (or StopAsync) the result to stop it.</summary>
        public static WebApplication Start(int port)
        {
            using var stream = typeof(Server).Assembly.GetManifestResourceStream("data.json");
            var data = JsonSerializer.Deserialize<Data>(stream, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o =>
            {
                o.SerializerOptions.Encoder = JavaScriptEncoder.Create(UnicodeRanges.All);
                o.SerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
            });
            var app = builder.Build();
            app.Urls.Add($"http://127.0.0.1:{port}");

            app.MapGet("/api/vocabulary/find", (string word, string mode, string pnum, string psize, string origin) =>
                Page(data.Words.Where(w => Match(w.Word, word ?? "", mode) || Match(w.Iast, word ?? "", mode)), origin, pnum, psize));

            // English (or any language) search inside the translations of the selected dictionaries.
            app.MapGet("/api/words/{text}", (string text, string pnum, string psize, string origin) =>
                Page(data.Words.Where(w => w.Articles.Any(a => a.Translation.Contains(text.Trim(), StringComparison.OrdinalIgnoreCase)
                    && Selected(a, origin))), origin, pnum, psize));

            app.MapGet("/api/words/random/translations", (string origin) =>
            {
                var candidates = data.Words.Where(w => w.Articles.Any(a => Selected(a, origin))).ToList();
                return candidates.Count == 0 ? Results.Json(Array.Empty<object>())
                    : Results.Json(Articles(new[] { candidates[Random.Shared.Next(candidates.Count)] }, origin));
            });

            // An id selects one entry (one homonym); a name selects every entry written so.
            app.MapGet("/api/words/{idOrName}/translations", (string idOrName, string origin, HttpRequest request) =>
            {
                var key = idOrName.Trim();
                var words = data.Words.Where(w => w.Id.ToString() == key).ToList();
                if (words.Count == 0)
                    words = data.Words.Where(w => w.Word == key || w.Iast == key).ToList();
                return words.Count == 0 ? NotFound(request, key) : Results.Json(Articles(words, origin));
            });

            // The analyses of an inflected form, computed from the declension and conjugation tables.
            app.MapGet("/api/grammar/{form}", (string form) =>
            {
                var list = Grammar(data, form.Trim());
                return Results.Json(list.Count == 0 ? Array.Empty<object>() : new object[] { new { word = form.Trim(), grammarList = list } });
            });

            app.MapGet("/noun-declension/{word}/{gender}", (string word, string gender, HttpRequest request) =>
            {
                var table = data.Declensions.FirstOrDefault(d => d.Word == word && d.Gender == gender);
                if (table == null && !IsKnown(data, word))
                    return NotFound(request, word);
                var rows = (table?.Rows ?? new List<string>()).Select((row, i) =>
                {
                    var json = new Dictionary<string, object> { ["id"] = i + 1, ["decl"] = Cases[i], ["declRoma"] = CasesLatin[i], ["declNum"] = i + 1 };
                    var cells = row.Split(' ');
                    for (int n = 0; n < 3; n++)
                        PutForms(json, NumberKeys[n], cells[n]);
                    return json;
                });
                return Results.Json(new
                {
                    id = data.Declensions.IndexOf(table) + 1, devabase = word, gender, sourceWordDeva = word,
                    sourceWordRoma = data.Words.FirstOrDefault(w => w.Word == word)?.Iast,
                    declDevaList = rows, adverbDevaList = Array.Empty<object>()
                });
            });

            // classes and conjugations filter the tables; when no table has an asked class, the tables of every
            // class are sent, so the client can tell which classes exist.
            app.MapGet("/verb/{word}", (string word, string classes, string conjugations, HttpRequest request) =>
            {
                var key = word.Trim();
                var verb = data.Verbs.FirstOrDefault(v => v.VerbDeva == key || v.Verb == key);
                if (verb == null)
                    return IsKnown(data, key) ? Results.Json(Array.Empty<object>()) : NotFound(request, key);
                var type = conjugations == null ? null : ConjugationTypes.GetValueOrDefault(conjugations, conjugations);
                var ofType = verb.Tables.Where(t => type == null || t.Conjugation == type).ToList();
                var asked = (classes ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                var ofClass = ofType.Where(t => asked.Length == 0 || asked.Contains(t.Clas.ToString())).ToList();
                return Results.Json(new[] { VerbJson(verb, ofClass.Count > 0 ? ofClass : ofType) });
            });

            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        // A trailing space in the request means the word ends there ("अग्नि " finds अग्नि, not अग्निहोत्र).
        static bool Match(string text, string request, string mode)
        {
            var padded = text + " ";
            switch (mode)
            {
                case "contains": return padded.Contains(request, StringComparison.OrdinalIgnoreCase);
                case "exact": return string.Equals(padded, request.TrimEnd() + " ", StringComparison.OrdinalIgnoreCase);
                default: return padded.StartsWith(request, StringComparison.OrdinalIgnoreCase);
            }
        }

        // origin is the client's list, e.g. "Monier,MacDonell2,Apte,"; names compare without case. No list: all.
        static bool Selected(Article article, string origin)
        {
            return string.IsNullOrWhiteSpace(origin) || origin.Split(',', StringSplitOptions.TrimEntries)
                .Contains(article.Origin, StringComparer.OrdinalIgnoreCase);
        }

        static IResult Page(IEnumerable<Entry> found, string origin, string pnum, string psize)
        {
            var words = found.Where(w => w.Articles.Any(a => Selected(a, origin))).OrderBy(w => w.Word, StringComparer.Ordinal).ThenBy(w => w.Id).ToList();
            var size = int.TryParse(psize, out var s) && s > 0 ? s : 30;
            var page = int.TryParse(pnum, out var p) && p > 0 ? p : 0;
            return Results.Json(new
            {
                content = words.Skip(page * size).Take(size).Select(w => new { id = w.Id.ToString(), word = w.Word }),
                totalElements = words.Count
            });
        }

        static IEnumerable<object> Articles(IEnumerable<Entry> words, string origin)
        {
            return words.SelectMany(w => w.Articles.Select((a, i) => (w, a, i))).Where(x => Selected(x.a, origin)).Select(x => new
            {
                id = (x.w.Id * 100 + x.i + 1).ToString(), word = x.w.Word, wordId = x.w.Id.ToString(), iast = x.w.Iast, hom = x.w.Hom,
                origin = x.a.Origin, language = x.a.Origin == "kocherhina" ? "ru" : x.a.Origin == "Stchoupak" ? "fr" : "en",
                grammar = x.a.Grammar, conjugations = x.a.Conjugations, translation = x.a.Translation
            });
        }

        static bool IsKnown(Data data, string word)
        {
            return data.Words.Any(w => w.Word == word) || data.Declensions.Any(d => d.Word == word);
        }

        static IResult NotFound(HttpRequest request, string word)
        {
            return Results.Json(new { message = $"No word {word} found", path = request.Path.Value }, statusCode: 404);
        }

        // "a/b" in a cell gives key = a, key2 = b (alternative forms).
        static void PutForms(Dictionary<string, object> json, string key, string cell)
        {
            var forms = cell.Split('/');
            for (int i = 0; i < forms.Length; i++)
                json[i == 0 ? key : key + (i + 1)] = forms[i];
        }

        static object VerbJson(VerbEntry verb, List<VerbTable> tables)
        {
            var rows = new List<Dictionary<string, object>>();
            var participles = new List<object>();
            var indeclinables = new List<object>();
            foreach (var table in tables)
            {
                foreach (var tense in table.Tenses)
                    foreach (var voice in tense.Value)
                    {
                        var cells = voice.Value.Split(' ');
                        for (int person = 0; person < 3; person++)
                        {
                            var row = new Dictionary<string, object>
                            {
                                ["clas"] = table.Clas, ["tense"] = tense.Key, ["voice"] = voice.Key, ["person"] = Persons[person], ["conjugation"] = table.Conjugation
                            };
                            for (int n = 0; n < 3; n++)
                                PutForms(row, NumberKeys[n], cells[person * 3 + n]);
                            rows.Add(row);
                        }
                    }
                // Each participle stem pair "masculine/feminine" gives the set of three the client reads: m, f, n.
                foreach (var participle in table.Participles)
                    foreach (var pair in participle.Value.Split(' '))
                    {
                        var stems = pair.Split('/');
                        foreach (var (gender, noun) in new[] { ("m", stems[0]), ("f", stems[1]), ("n", stems[0]) })
                            participles.Add(new
                            {
                                id = participles.Count + 1, nounDeva = noun, gender, participleName = participle.Key,
                                verbInLink = verb.VerbDeva, conjugation = table.Conjugation, clazz = table.Clas
                            });
                    }
                foreach (var indeclinable in table.Indeclinables)
                    indeclinables.Add(new { id = indeclinables.Count + 1, form = indeclinable.Key, word = indeclinable.Value, clas = table.Clas });
            }
            return new
            {
                id = verb.Id, verb = verb.Verb, verbDeva = verb.VerbDeva, conjDevaList = rows,
                indeclinableDevaList = indeclinables, participles, classesInMonier = verb.Classes
            };
        }

        static List<object> Grammar(Data data, string form)
        {
            var list = new List<object>();
            foreach (var table in data.Declensions)
                for (int c = 0; c < table.Rows.Count; c++)
                {
                    var cells = table.Rows[c].Split(' ');
                    for (int n = 0; n < 3; n++)
                        if (cells[n].Split('/').Contains(form))
                            list.Add(new
                            {
                                baseword = table.Word, grammar = (table.Gender == "a" ? "" : Genders[table.Gender] + " ") + $"{Cases[c]} {Numbers[n]}", number = Numbers[n],
                                part = table.Gender == "a" ? "pronoun" : "noun", noun = "1", verb = "", gender = Genders[table.Gender], caze = Cases[c],
                                tense = "", voice = "", person = "", form
                            });
                }
            foreach (var verb in data.Verbs)
                foreach (var table in verb.Tables)
                {
                    foreach (var tense in table.Tenses)
                        foreach (var voice in tense.Value)
                        {
                            var cells = voice.Value.Split(' ');
                            for (int i = 0; i < 9; i++)
                                if (cells[i].Split('/').Contains(form))
                                    list.Add(new
                                    {
                                        baseword = verb.VerbDeva, grammar = $"{tense.Key} {voice.Key} {Persons[i / 3]} {Numbers[i % 3]}", number = Numbers[i % 3],
                                        part = "verb", noun = "", verb = "1", gender = "", caze = "", clazz = table.Clas,
                                        tense = tense.Key, voice = voice.Key, person = Persons[i / 3], conjugation = table.Conjugation, form
                                    });
                        }
                    foreach (var indeclinable in table.Indeclinables.Where(x => x.Value == form))
                        list.Add(new
                        {
                            baseword = verb.VerbDeva, grammar = indeclinable.Key, number = "", part = "indeclinable", noun = "", verb = "1",
                            gender = "", caze = "", clazz = table.Clas, tense = "", voice = "", person = "", conjugation = table.Conjugation, form
                        });
                }
            return list;
        }

        class Data
        {
            public List<Entry> Words { get; set; }
            public List<Declension> Declensions { get; set; }
            public List<VerbEntry> Verbs { get; set; }
        }

        class Entry
        {
            public int Id { get; set; }
            public string Word { get; set; }
            public string Iast { get; set; }
            public int Hom { get; set; }
            public List<Article> Articles { get; set; }
        }

        class Article
        {
            public string Origin { get; set; }
            public string Grammar { get; set; }
            public string Conjugations { get; set; }
            public string Translation { get; set; }
        }

        class Declension
        {
            public string Word { get; set; }
            public string Gender { get; set; }
            public List<string> Rows { get; set; }
        }

        class VerbEntry
        {
            public int Id { get; set; }
            public string VerbDeva { get; set; }
            public string Verb { get; set; }
            public string Classes { get; set; }
            public List<VerbTable> Tables { get; set; }
        }

        class VerbTable
        {
            public int Clas { get; set; }
            public string Conjugation { get; set; }
            public Dictionary<string, Dictionary<string, string>> Tenses { get; set; }
            public Dictionary<string, string> Participles { get; set; }
            public Dictionary<string, string> Indeclinables { get; set; }
        }
    }
}
