// An example of calling IxvaLia.Core and IxvaLia.LocalDB as a library, as a front end other than the Android app would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IxvaLia;
using IxvaLia.Core;
using IxvaLia.Core.Interfaces;
using IxvaLia.Core.Pages;
using IxvaLia.LocalDB.Services;
using NorraZo.Core.Interfaces.Services;
using NorraZo.Core.Services;
using IMessageExtension = IxvaLia.Core.Interfaces.IMessageExtension;
using MessageService = IxvaLia.Core.Services.MessageService;

namespace CoreLibrary
{
    static class Program
    {
        static void Main()
        {
            // UTF-8 output lets the Devanagari and Cyrillic strings below show as characters on
            // consoles whose default encoding cannot hold them.
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            // Setup runs first and the registrations follow, all before any page is made. The
            // exception handler is registered as one shared instance, while device info and
            // messages are registered by type.
            AppSetup.Setup();
            DependencyService.RegisterType<IDeviceInfo, ConsoleDevice>();
            DependencyService.RegisterType<IMessageExtension, ConsoleMessages>();
            DependencyService.RegisterType<IExceptionService, ConsoleExceptions>().SingleInstance();

            var declension = new DeclensionPage("देव", SanGenderLatin.Masculine);
            declension.GetDeclensions();
            // The wait ends when a load status is set and IsLoading is false, or after 40 seconds.
            // The timeout result is not checked, so printing goes ahead with whatever the page
            // holds.
            Until(() => declension.DeclensionLoadStatus != null && !declension.IsLoading);
            Console.WriteLine("== " + declension.Title);
            // Case, singular and dual fill left-aligned 14-character columns, and plural comes
            // last.
            foreach (var row in declension.Declensions)
                Console.WriteLine($"{row.Case,-14}{row.Singular,-14}{row.Dual,-14}{row.Plural}");

            var conjugation = new ConjugationPage("नी", 1);
            conjugation.GetConjugations();
            Until(() => conjugation.ConjugationLoadStatus != null && !conjugation.IsLoading);
            Console.WriteLine("== " + conjugation.Title);
            // A null voice is skipped. Each remaining voice shows its title and third person
            // singular, with line breaks inside that form printed as " / ".
            foreach (var tense in conjugation.Conjugations.ConjugationsList)
                Console.WriteLine($"{tense.TenseTitle,-24}" + string.Join(", ", new[] { tense.Active, tense.Middle, tense.Passive }
                    .Where(i => i != null).Select(i => i.VoiceTitle + " " + i.ThirdPerson.Singular.Replace("\n", " / "))));

            // Built from the conjugations loaded above, so it needs that wait to have finished.
            var export = new VerbFormsExportPage(conjugation.Conjugations);
            Console.WriteLine("== " + export.Title);
            Console.WriteLine(string.Join(", ", export.SelectableFormsList.Select(i => i.Name)));

            // Each pair goes into history and into favorites; AddWordToHistory takes the id first
            // and AddWordToFavorites takes the word first.
            foreach (var (id, word) in new[] { ("4", "देव"), ("1", "अग्नि") })
            {
                Settings.WordsHistory.AddWordToHistory(id, word);
                Settings.FavoriteWords.AddWordToFavorites(word, id);
            }
            var history = new HistoryPage();
            history.LoadWordsHistory();
            Console.WriteLine("== " + history.Title);
            Console.WriteLine(string.Join(", ", history.WordsList.Select(i => i.Name + (i.InFavorites ? " (in My dictionary)" : ""))));
            var myDictionary = new MyDictionaryPage();
            myDictionary.LoadMyDictionary();
            Console.WriteLine("== " + myDictionary.Title);
            Console.WriteLine(string.Join(", ", myDictionary.WordsList.Select(i => i.Name)));

            // The practice page asks for at least five words in My dictionary.
            foreach (var (id, word) in new[] { ("2", "अज"), ("7", "फल"), ("8", "वन") })
                Settings.FavoriteWords.AddWordToFavorites(word, id);
            var practice = new WordsPracticePage();
            practice.LoadQuestions(WordsPracticePage.SanGames.WordQuiz);
            // Same wait as for the declension, here on the question load status.
            Until(() => practice.QuestionLoadStatus != null && !practice.IsLoading);
            Console.WriteLine("== " + practice.Title);
            Console.WriteLine(practice.CurrentQuestion.Word + "?");
            // The correct answer gets an asterisk; the others are indented to the same column.
            foreach (var answer in practice.CurrentQuestion.Answers)
                Console.WriteLine((answer.IsCorrect ? "  * " : "    ") + answer.Answer);

            // The stored version goes in and the service's DBVersion is saved back, so the next
            // run starts from the version this service reports.
            var db = new DBService(Settings.LocalDBVersion);
            Settings.LocalDBVersion = db.DBVersion;
            Console.WriteLine("== SanDB.db at " + System.IO.Path.GetFullPath(db.dbPath));
            // For every word the first query returns, all articles under that word's name are
            // printed with origin and translation.
            foreach (var word in db.GetWords("वर", false, true))
                foreach (var article in db.GetArticles(word.Name, null))
                    Console.WriteLine($"{article.DevaWord} ({article.Origin}): {article.Translation}");
            Console.WriteLine("бог, inside articles: " + string.Join(", ", db.GetWords("бог", true, false).Select(i => i.Name)));
        }

        // Pages load in the background and tell through their status properties.
        static void Until(Func<bool> done) => SpinWait.SpinUntil(done, TimeSpan.FromSeconds(40));

        /// <summary>
        /// Fixed device values for a console run.
        /// </summary>
        class ConsoleDevice : IDeviceInfo
        {
            public string AppVersion => "1.0.0.0";
            public string DeviceId => "console";
            public string AppId => "CoreLibrary";
        }

        /// <summary>
        /// Every overload ends in the three-argument one, which prints the message and ignores
        /// context and duration; Dispose has nothing to release.
        /// </summary>
        class ConsoleMessages : IMessageExtension
        {
            public void ShowMessage(string message) => ShowMessage(null, message);
            public void ShowMessage(BasePage context, string message) => ShowMessage(context, message, MessageService.MessageDuration.Short);
            public void ShowMessage(BasePage context, string message, MessageService.MessageDuration duration) => Console.WriteLine("message: " + message);
            public void Dispose() { }
        }

        /// <summary>
        /// Only the message is printed: the stack trace and any parameters are dropped, and Init
        /// does nothing.
        /// </summary>
        class ConsoleExceptions : IExceptionService
        {
            public void HandleException(Exception exception, Dictionary<string, string> parameters = null) => Console.WriteLine("error: " + exception.Message);
            public void HandleException(string errorMessage, Dictionary<string, string> parameters = null) => Console.WriteLine("error: " + errorMessage);
            public void Init() { }
        }
    }
}
