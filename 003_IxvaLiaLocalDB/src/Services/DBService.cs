/*
 * Serves word lookups from a bundled SQLite dictionary kept on the device. The constructor
 * resolves the database path first. It copies the embedded SanDB.db resource there when the folder
 * is missing or the caller's version is older than DBVersion, and only then opens the connection.
 * The lookup methods call Database's query methods, turn each row dictionary into BaseWord or
 * ExtendedWord objects, drop rows whose key columns have unexpected types, and return observable
 * collections.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;

using NorraZo.Core.Models;

using SQLite.Net;
using SQLite.Net.Platform.XamarinIOS;

namespace IxvaLia.LocalDB.Services
{
    public class DBService
    {
        /// <summary>
        /// Version of the bundled file. A caller that passes a lower currentDbVersion forces the
        /// file to be copied again.
        /// </summary>
        const int dbVersion = 2;
        public int DBVersion => dbVersion;

        public string dbPath;
        Database db;

        /// <summary>
        /// The path, and any copy it triggers, must be settled before Database opens the file.
        /// </summary>
        public DBService(int currentDbVersion)
        {
            dbPath = GetLocalFilePath("SanDB.db", currentDbVersion);
            db = new Database(new SQLitePlatformIOS(), dbPath);
        }

        public string GetLocalFilePath(string filename, int currentDbVersion)
        {
            // Resolves to a Library/Databases folder beside the MyDocuments folder.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "..", "Library", "Databases");

            // The copy runs when the folder does not exist yet or the version is older. An
            // existing folder with a current version leaves the file untouched, even when the file
            // itself is absent.
            if (!Directory.Exists(path) || currentDbVersion < dbVersion)
            {
                // CreateDirectory does nothing when the folder already exists, which is the case
                // on a version upgrade.
                Directory.CreateDirectory(path);
                StoreDBFile(Path.Combine(path, filename));
            }

            return Path.Combine(path, filename);
        }

        /// <summary>
        /// Copies the embedded database over path; File.Create truncates any existing file. The
        /// method contains no await, so the copy finishes before the call returns.
        /// </summary>
        public async void StoreDBFile(string path)
        {
            var assembly = typeof(Database).GetTypeInfo().Assembly;
            // The resource is looked up as the module name without ".dll" plus ".SanDB.db".
            var assemblyName = assembly.ManifestModule.Name.Replace(".dll", string.Empty);
            var documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            // path is already absolute when it comes from GetLocalFilePath, and Path.Combine
            // returns a rooted second argument as it is, so combinedPath equals path.
            string combinedPath = Path.Combine(documents, path);
            using (var stream = assembly.GetManifestResourceStream(assemblyName + ".SanDB.db"))
            {
                using (var file = File.Create(combinedPath))
                {
                    stream.CopyTo(file);
                }
            }
        }

        /// <summary>
        /// isSearchInArticle comes before isExact here, the reverse of Database.GetWords, and the
        /// call below swaps them back. No origin filter is used. A null or empty query returns an
        /// empty collection without querying.
        /// </summary>
        public ObservableCollection<BaseWord> GetWords(string query, bool isSearchInArticle, bool isExact, int pageVolume = 50, int page = 0)
        {
            ObservableCollection<BaseWord> result = new ObservableCollection<BaseWord>();

            if (!string.IsNullOrEmpty(query))
            {
                SQLite.Net.SQLiteCommandResult res = db.GetWords(query, isExact, isSearchInArticle, null, pageVolume, page);

                if (res.Data.Count > 0)
                {
                    BaseWord prevWord = null;

                    // A row is skipped only when its name equals the previously kept word, so only
                    // adjacent repeats are merged.
                    foreach (var word in res.Data)
                    {
                        object parentWord;
                        word.TryGetValue("parentWord", out parentWord);
                        // id is this local -1, not a column value, so each BaseWord receives Id
                        // -1.
                        object id = -1;
                        string devaWord = parentWord as string;
                        if ((devaWord != null) && (id is int))
                        {
                            // consolidate duplicate words
                            if ((prevWord == null) || (prevWord.Name != devaWord))
                            {
                                BaseWord w = new BaseWord()
                                {
                                    Name = devaWord,
                                    Id = (int)id
                                };

                                result.Add(w);

                                prevWord = w;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Loads the articles whose parentWord exactly equals wordName, limited to origins, from
        /// GetData's first page of 50 rows.
        /// </summary>
        public ObservableCollection<ExtendedWord> GetArticles(string wordName, string[] origins)
        {
            ObservableCollection<ExtendedWord> result = new ObservableCollection<ExtendedWord>();

            if (!string.IsNullOrEmpty(wordName))
            {
                SQLite.Net.SQLiteCommandResult res = db.GetData(wordName, true, origins);

                if (res.Data.Count > 0)
                {
                    foreach (var word in res.Data)
                    {
                        object name;
                        object id;
                        object origin;
                        object translation;
                        object lang;
                        object hom;
                        object nounGrammar;
                        object parentWord;
                        object parts;
                        word.TryGetValue("name", out name);
                        word.TryGetValue("id", out id);
                        word.TryGetValue("origin", out origin);
                        word.TryGetValue("translation", out translation);
                        word.TryGetValue("lang", out lang);
                        word.TryGetValue("hom", out hom);
                        word.TryGetValue("nounGrammar", out nounGrammar);
                        word.TryGetValue("parentWord", out parentWord);
                        word.TryGetValue("parts", out parts);
                        string deva = name as string;
                        // A row is kept only when name, origin and translation are strings and id
                        // and hom are ints. Any other row is dropped without notice.
                        if ((deva != null) && (id is int))
                        {
                            string ori = origin as string;
                            if (ori != null)
                            {
                                string trans = translation as string;
                                if ((trans != null) && (hom is int))
                                {
                                    // nounGrammar, parentWord and parts are cast directly, so null
                                    // passes through but a non-string value throws
                                    // InvalidCastException, which nothing here catches.
                                    ExtendedWord w = new ExtendedWord()
                                    {
                                        DevaWord = deva,
                                        Id = (int)id,
                                        Origin = ori,
                                        Language = "ukr",
                                        Translation = trans,
                                        Hom = (int)hom,
                                        NounGrammar = (string)nounGrammar,
                                        ArticleWord = (string)parentWord,
                                        Parts = (string)parts
                                    };

                                    result.Add(w);
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the articles of one randomly chosen headword within origins, using the same row
        /// checks and mapping as GetArticles. When the random lookup fails, Database returns an
        /// empty result and so this method returns an empty collection.
        /// </summary>
        public ObservableCollection<ExtendedWord> GetRandomWordArticles(string[] origins)
        {
            ObservableCollection<ExtendedWord> result = new ObservableCollection<ExtendedWord>();

            SQLite.Net.SQLiteCommandResult res = db.GetRandomWord(origins);

            if (res.Data.Count > 0)
            {
                foreach (var word in res.Data)
                {
                    object name;
                    object id;
                    object origin;
                    object translation;
                    object lang;
                    object hom;
                    object nounGrammar;
                    object parentWord;
                    object parts;
                    word.TryGetValue("name", out name);
                    word.TryGetValue("id", out id);
                    word.TryGetValue("origin", out origin);
                    word.TryGetValue("translation", out translation);
                    word.TryGetValue("lang", out lang);
                    word.TryGetValue("hom", out hom);
                    word.TryGetValue("nounGrammar", out nounGrammar);
                    word.TryGetValue("parentWord", out parentWord);
                    word.TryGetValue("parts", out parts);
                    string deva = name as string;
                    if ((deva != null) && (id is int))
                    {
                        string ori = origin as string;
                        if (ori != null)
                        {
                            string trans = translation as string;
                            if ((trans != null) && (hom is int))
                            {
                                ExtendedWord w = new ExtendedWord()
                                {
                                    DevaWord = deva,
                                    Id = (int)id,
                                    Origin = ori,
                                    Language = "ukr",
                                    Translation = trans,
                                    Hom = (int)hom,
                                    NounGrammar = (string)nounGrammar,
                                    ArticleWord = (string)parentWord,
                                    Parts = (string)parts
                                };

                                result.Add(w);
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
