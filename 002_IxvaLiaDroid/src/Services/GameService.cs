/*
 * Builds multiple-choice quizzes of up to ten questions from the user's favorite words.
 * GetTranslations looks up as many as ten randomly chosen favorites, keeps only short, plain
 * translations and cleans them, giving one list of word entries per looked-up word. Each quiz
 * method walks those lists in order. It draws the correct answer from list i and three wrong
 * answers from other lists, shuffles the four, and transcribes to Latin when that script is
 * preferred. GetWordQuizAnswers asks for a translation of a headword; GetWordQuizReversedAnswers
 * shows a translation and asks for its headword. Running out of usable candidates throws an
 * exception carrying exceptionMessage.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxvaLia.Core;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;
using IxvaLia.Droid.Pages;
using NorraZo.Core.Services;

namespace IxvaLia.Droid.Services
{
    public class GameService
    {
        /// <summary>
        /// Message of every exception these methods throw when the favorites cannot fill a
        /// question.
        /// </summary>
        private const string exceptionMessage = "Not enough translations to start the practice";

        /// <summary>
        /// Returns one question per translation list, at most ten, each with the headword as the
        /// question and four translations as answers, exactly one marked correct.
        /// </summary>
        public async Task<ObservableCollection<QuestionAnswersWord>> GetWordQuizAnswers(CancellationToken cancellationToken)
        {
            try
            {
                var translations = await GetTranslations(cancellationToken);

                var rnd = new Random();
                var wordQuestionsList = new ObservableCollection<QuestionAnswersWord>();

                // Questions come from the first ten lists in order; with fewer lists, fewer
                // questions are built.
                for (int i = 0; i < 10; i++)
                {
                    if (translations.Count > i)
                    {
                        var words = translations.ElementAt(i);
                        var wordAnswers = new QuestionAnswersWord();
                        var answersList = new ObservableCollection<WordAnswer>();

                        var len = words.Count;
                        // The 75-character placeholder is longer than the 70 limit, so the loop
                        // below always draws at least once. It keeps drawing a random entry until
                        // a translation of at most 70 characters turns up. After 20 draws that are
                        // all too long, the next draw throws.
                        var transl = new string('.', 75);
                        int rndLimit = 0;
                        while (transl.Length > 70)
                        {
                            rndLimit++;
                            var rndIndex = rnd.Next(0, len);
                            transl = words.ElementAt(rndIndex).Translation;
                            if (rndLimit > 20)
                            {
                                throw new Exception(exceptionMessage);
                            }
                        }
                        // The question shows the first entry's Name, while the correct answer may
                        // come from any entry in the list.
                        wordAnswers.Word = words.First().Name;
                        answersList.Add(new WordAnswer { Answer = transl, IsCorrect = true });

                        // With only one list, the index loop below could never find a list other
                        // than i, so the method stops here instead.
                        if (translations.Count < 2)
                        {
                            throw new Exception(exceptionMessage);
                        }

                        for (int j = 0; j < 3; j++)
                        {
                            var wordAnswer = new WordAnswer { IsCorrect = false };

                            // The same placeholder trick applies here. A wrong answer is redrawn
                            // while it is over 70 characters or equals an answer already chosen,
                            // the correct one included. Each draw takes a random entry from a
                            // random list other than i. After 20 rejected draws, the next one
                            // throws.
                            var wrongTrans = new string('.', 75);
                            rndLimit = 0;
                            while (wrongTrans.Length > 70 ||
                                   answersList.Any(k => k.Answer.Equals(wrongTrans)))
                            {
                                rndLimit++;
                                int anotherRnd = i;
                                while (anotherRnd == i)
                                {
                                    anotherRnd = rnd.Next(0, translations.Count);
                                }
                                var anotherList = translations.ElementAt(anotherRnd);

                                var anotherLen = anotherList.Count;
                                var anotherRndIndex = rnd.Next(0, anotherLen);
                                wrongTrans = anotherList.ElementAt(anotherRndIndex).Translation;
                                if (rndLimit > 20)
                                {
                                    throw new Exception(exceptionMessage);
                                }
                            }
                            wordAnswer.Answer = wrongTrans;
                            answersList.Add(wordAnswer);
                        }

                        // Shuffles by giving each answer a random sort key, so the correct
                        // answer's position varies, then copies the result into a fresh
                        // collection.
                        var randomized = answersList.OrderBy(l => rnd.Next());
                        var resultList = new ObservableCollection<WordAnswer>();
                        foreach (var t in randomized)
                        {
                            resultList.Add(t);
                        }

                        wordAnswers.Answers = resultList;

                        wordQuestionsList.Add(wordAnswers);
                    }
                }

                // In Latin mode only the question Word is transcribed, and the translations are
                // kept. The same question objects are changed and added again.
                if (Settings.PreferableScript == SanskritScript.Latin)
                {
                    ObservableCollection<QuestionAnswersWord> transformed =
                        new ObservableCollection<QuestionAnswersWord>();
                    foreach (var questionAnswersWord in wordQuestionsList)
                    {
                        questionAnswersWord.Word = TextServices.ToTranscription(questionAnswersWord.Word);
                        transformed.Add(questionAnswersWord);
                    }
                    wordQuestionsList = transformed;
                }

                return wordQuestionsList;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Reverse of GetWordQuizAnswers: the question is a translation drawn from list i, and the
        /// four answers are headwords, with the first entry's Name as the correct one.
        /// </summary>
        public async Task<ObservableCollection<QuestionAnswersWord>> GetWordQuizReversedAnswers(CancellationToken cancellationToken)
        {
            try
            {
                var translations = await GetTranslations(cancellationToken);

                var rnd = new Random();
                var wordQuestionsList = new ObservableCollection<QuestionAnswersWord>();

                for (int i = 0; i < 10; i++)
                {
                    if (translations.Count > i)
                    {
                        var words = translations.ElementAt(i);
                        var wordAnswers = new QuestionAnswersWord();
                        var answersList = new ObservableCollection<WordAnswer>();

                        var len = words.Count;
                        var transl = new string('.', 75);
                        int rndLimit = 0;
                        while (transl.Length > 70)
                        {
                            rndLimit++;
                            var rndIndex = rnd.Next(0, len);
                            transl = words.ElementAt(rndIndex).Translation;
                            if (rndLimit > 20)
                            {
                                throw new Exception(exceptionMessage);
                            }
                        }
                        wordAnswers.Word = transl;
                        answersList.Add(new WordAnswer { Answer = words.First().Name, IsCorrect = true });

                        // As above, a single list would leave no other list to draw headwords
                        // from.
                        if (translations.Count < 2)
                        {
                            throw new Exception(exceptionMessage);
                        }

                        for (int j = 0; j < 3; j++)
                        {
                            var wordAnswer = new WordAnswer { IsCorrect = false };

                            var wrongTrans = new string('.', 75);
                            rndLimit = 0;
                            while (wrongTrans.Length > 70 ||
                                   answersList.Any(k => k.Answer.Equals(wrongTrans)))
                            {
                                rndLimit++;
                                int anotherRnd = i;
                                while (anotherRnd == i)
                                {
                                    anotherRnd = rnd.Next(0, translations.Count);
                                }
                                var anotherList = translations.ElementAt(anotherRnd);

                                // Each other list offers only its first entry's Name. Filling the
                                // answers can therefore succeed only when other lists supply three
                                // distinct headwords that differ from the correct one; otherwise
                                // the redraws run out and throw.
                                wrongTrans = anotherList.First().Name;
                                if (rndLimit > 20)
                                {
                                    throw new Exception(exceptionMessage);
                                }
                            }
                            wordAnswer.Answer = wrongTrans;
                            answersList.Add(wordAnswer);
                        }

                        var randomized = answersList.OrderBy(l => rnd.Next());
                        var resultList = new ObservableCollection<WordAnswer>();
                        foreach (var t in randomized)
                        {
                            resultList.Add(t);
                        }

                        wordAnswers.Answers = resultList;

                        wordQuestionsList.Add(wordAnswers);
                    }
                }

                // Here only the answers are transcribed, since they are headwords, and the
                // question translation is kept. The Select lambda changes each WordAnswer in place
                // as it is enumerated. A new QuestionAnswersWord collects the results.
                if (Settings.PreferableScript == SanskritScript.Latin)
                {
                    ObservableCollection<QuestionAnswersWord> transformed =
                        new ObservableCollection<QuestionAnswersWord>();
                    foreach (var questionAnswersWord in wordQuestionsList)
                    {
                        var trans = new QuestionAnswersWord()
                        {
                            Word = questionAnswersWord.Word,
                            Answers = new ObservableCollection<WordAnswer>()
                        };
                        foreach (var t in questionAnswersWord.Answers.Select(i =>
                        {
                            i.Answer = TextServices.ToTranscription(i.Answer);
                            return i;
                        }))
                        {
                            trans.Answers.Add(t);
                        }
                        transformed.Add(trans);
                    }
                    wordQuestionsList = transformed;
                }

                return wordQuestionsList;
            }
            catch (Exception e)
            {
                throw e;
            }
        }



        /// <summary>
        /// Takes up to ten favorites in random order and looks each one up. Only a lookup that
        /// yields at least one usable translation adds a list, so the result may hold fewer than
        /// ten lists, or none.
        /// </summary>
        private async Task<ObservableCollection<ObservableCollection<Word>>> GetTranslations(
            CancellationToken cancellationToken)
        {
            try
            {
                var service = new WordsService();
                var origin = service.GetOriginParameter();
                var rnd = new Random();
                ObservableCollection<ObservableCollection<Word>> translationsList =
                    new ObservableCollection<ObservableCollection<Word>>();
                var favoriteWords = Settings.FavoriteWords.OrderBy(i => rnd.Next()).Take(10);
                foreach (var pair in favoriteWords)
                {
                    // Each favorite is a pair: the first element is used unless it is blank, and
                    // then the second is used.
                    var word = !string.IsNullOrWhiteSpace(pair[0]) ? pair[0] : pair[1];
                    var response = await service.GetWordOld(word, origin, cancellationToken);
                    if (response != null && response.Data.Count > 0)
                    {
                        // Entries with no translation and compound entries are dropped before the
                        // finer filter.
                        var simpleWords = TextService.GetSimpleArticles(response.Data)
                            .Where(i => !string.IsNullOrWhiteSpace(i.Translation) && !i.IsCompound);
                        if (simpleWords.Count() > 0)
                        {
                            // Keeps translations shorter than 70 characters that do not contain
                            // the headword and are not the listed fixed strings. They must also
                            // contain no brackets, no parentheses, no character from
                            // TextService.devaChars and none of the listed abbreviation markers.
                            var questionWords = simpleWords.Where(i => i.Translation.Length < 70
                                                                                  && !i.Translation.Contains(i.Name)
                                                                                  && !i.Translation.Equals("(in comp.)")
                                                                                  && !i.Translation.Equals("see below.")
                                                                                  && !i.Translation.Contains("[")
                                                                                  && !i.Translation.Contains("]")
                                                                                  && !i.Translation.Contains("(")
                                                                                  && !i.Translation.Contains(")")
                                                                                  && !TextService.devaChars.Any(j => i.Translation.Contains(j))
                                                                                  && !i.Translation.Contains(" P.")
                                                                                  && !i.Translation.Contains(" A.")
                                                                                  && !i.Translation.Contains(" Ā.")
                                                                                  && !i.Translation.Contains(" U.")
                                                                                  && !i.Translation.Equals("id.")
                                                                                  && !i.Translation.Equals("<i>id.</i>"));
                            if (questionWords.Count() > 0)
                            {
                                var translations = new ObservableCollection<Word>();
                                foreach (var translation in questionWords)
                                {
                                    // The cleanups run from the inside out: MonierUndouble first,
                                    // then NormilizeDiacritic, then NormalizeStress, and
                                    // MuteHtmlAttributes last. The Word objects are changed in
                                    // place. Length is not checked again after these steps here,
                                    // but the quiz methods check their 70-character limit again.
                                    translation.Translation = TextService.MuteHtmlAttributes(
                                        DictionaryArticlesService.NormalizeStress(
                                            TextService.NormilizeDiacritic(
                                                DictionaryArticlesService.MonierUndouble(translation.Translation))));
                                    translations.Add(translation);
                                }

                                translationsList.Add(translations);
                            }
                        }
                    }
                }
                return translationsList;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
