/*
 * Builds multiple-choice quizzes from a list of word previews. GetTranslations fetches and filters
 * each word's dictionary articles, and the two public methods turn the resulting per-word
 * translation lists into questions with one correct and three wrong answers in shuffled order. The
 * forward quiz asks for a headword's meaning and offers translations; the reversed quiz shows a
 * translation and offers headwords. Wrong answers are always taken from other words' lists, so at
 * least two words must survive filtering. Each random draw is capped at about 20 attempts, after
 * which an exception ends the whole quiz. When the preferred script is Latin, the Sanskrit side of
 * each question is transcribed at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxvaLia.Core.Interfaces;
using IxvaLia.Core.Models;
using NorraZo.Core.Interfaces.Services;
using NorraZo.Core.Models;
using NorraZo.Core.Services;

namespace IxvaLia.Core.Services
{
    public class GameService : BaseNetworkService
    {
        const string GetGameQuestionsMethod = "";

        /// <summary>
        /// Message for every failure to assemble a question, whether there are too few usable words
        /// or too many rejected draws.
        /// </summary>
        const string exceptionMessage = "Not enough translations to start the practice";

        /// <summary>
        /// Produces one question per entry of the translation list, not per input word.
        /// GetTranslations skips words without suitable translations, so five words of which one
        /// has none give four questions. The loop runs to words.Count, and the Count guard below
        /// drops the indexes that have no list.
        /// </summary>
        public async Task<QuizSet> GetQuizQuestions(ObservableCollection<WordPreview> words, string dictionaries, CancellationToken cancellationToken)
        {
            try
            {
                ObservableCollection<ObservableCollection<Word>> translationsList = await GetTranslations(words, dictionaries, cancellationToken);

                var random = new Random();

                var resultQuestions = new ObservableCollection<QuestionAnswersWord>();
                var result = new QuizSet();
                for (int i = 0; i < words.Count; i++)
                {
                    if (translationsList.Count > i)
                    {
                        ObservableCollection<Word> translations = translationsList.ElementAt(i);

                        QuestionAnswersWord question = new QuestionAnswersWord();

                        var answers = new ObservableCollection<WordAnswer>();

                        int allWordsCount = translations.Count;
                        // Seeding with 75 dots, longer than the 70-character limit, forces the
                        // loop below to draw at least once.
                        string randomTranslation = new string('.', 75);

                        int wrongTransAttempts = 0;
                        // Translations were filtered to under 70 characters before normalization
                        // in GetTranslations, so their length is checked again here. The counter
                        // is tested after each draw, so the 21st pass throws even if its draw
                        // would have fit.
                        while (randomTranslation.Length > 70)
                        {
                            wrongTransAttempts++;
                            int randomIndex = random.Next(0, allWordsCount);
                            randomTranslation = translations.ElementAt(randomIndex).Translation;
                            if (wrongTransAttempts > 20)
                            {
                                throw new Exception(exceptionMessage);
                            }
                        }

                        // The question text is the headword of the first entry, while the correct
                        // answer is a random translation from the same list.
                        question.Word = translations.First().Name;
                        answers.Add(new WordAnswer { Answer = randomTranslation, IsCorrect = true });

                        // Exactly three distractors are added, giving four answers per question.
                        for (int w = 0; w < 3; w++)
                        {
                            WordAnswer wordAnswer = new WordAnswer { IsCorrect = false };
                            string wrongTranslation = new string('.', 75);
                            wrongTransAttempts = 0;
                            // A candidate is rejected when it is too long or when its text equals
                            // an answer already chosen, including the correct one, so the four
                            // answers are distinct strings. The lambda captures wrongTranslation
                            // and sees each new draw.
                            while (wrongTranslation.Length > 70 || answers.Any(k => k.Answer.Equals(wrongTranslation)))
                            {
                                wrongTransAttempts++;

                                // With a single list there is no other word to draw from, and the
                                // index loop below would never end.
                                if (translationsList.Count < 2)
                                {
                                    throw new Exception(exceptionMessage);
                                }

                                // Rerolls until the index differs from the current question's, so
                                // wrong answers never come from the word's own list.
                                int randomWordIndex = i;
                                while (randomWordIndex == i)
                                {
                                    randomWordIndex = random.Next(0, translationsList.Count);
                                }

                                ObservableCollection<Word> wrongTranslations = translationsList.ElementAt(randomWordIndex);
                                int allWrongCount = wrongTranslations.Count;
                                int randomNumber = random.Next(0, allWrongCount);

                                wrongTranslation = wrongTranslations.ElementAt(randomNumber).Translation;

                                if (wrongTransAttempts > 20)
                                {
                                    throw new Exception(exceptionMessage);
                                }
                            }

                            wordAnswer.Answer = wrongTranslation;

                            answers.Add(wordAnswer);
                        }

                        // OrderBy evaluates random.Next() once per answer and sorts by those keys,
                        // which shuffles the answers. The result is lazy and is materialized by
                        // the copy below.
                        var randomAnswers = answers.OrderBy(l => random.Next());

                        ObservableCollection<WordAnswer> randList = new ObservableCollection<WordAnswer>();
                        foreach (WordAnswer answer in randomAnswers)
                        {
                            randList.Add(answer);
                        }

                        question.Answers = randList;

                        resultQuestions.Add(question);
                    }
                }

                // Only question.Word is transcribed here; the answers stay as translations. The
                // question objects are changed in place, and the new collection holds the same
                // instances.
                if (Settings.PreferableScript == SanskritScript.Latin)
                {
                    var latinQuestions = new ObservableCollection<QuestionAnswersWord>();
                    foreach (var question in resultQuestions)
                    {
                        question.Word = question.Word.ToTranscription();
                        latinQuestions.Add(question);
                    }
                    resultQuestions = latinQuestions;
                }

                result.Questions = resultQuestions;

                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Mirrors GetQuizQuestions with the roles swapped: the question is a random translation of
        /// the word, and the answers are headwords. The correct answer is the first entry's name,
        /// and each wrong answer is the first entry's name from another word's list. If fewer than
        /// three other lists have distinct headwords that also differ from the correct one, the
        /// draws repeat until the 20-attempt cap throws.
        /// </summary>
        public async Task<QuizSet> GetQuizReversedQuestions(ObservableCollection<WordPreview> words, string dictionaries, CancellationToken cancellationToken)
        {
            try
            {
                ObservableCollection<ObservableCollection<Word>> translationsList = await GetTranslations(words, dictionaries, cancellationToken);

                var random = new Random();

                var resultQuestions = new ObservableCollection<QuestionAnswersWord>();
                var result = new QuizSet();
                for (int i = 0; i < words.Count; i++)
                {
                    if (translationsList.Count > i)
                    {
                        ObservableCollection<Word> translations = translationsList.ElementAt(i);

                        QuestionAnswersWord question = new QuestionAnswersWord();

                        var answers = new ObservableCollection<WordAnswer>();

                        int allWordsCount = translations.Count;
                        string randomTranslation = new string('.', 75);

                        int wrongTransAttempts = 0;
                        while (randomTranslation.Length > 70)
                        {
                            wrongTransAttempts++;
                            int randomIndex = random.Next(0, allWordsCount);
                            randomTranslation = translations.ElementAt(randomIndex).Translation;
                            if (wrongTransAttempts > 20)
                            {
                                throw new Exception(exceptionMessage);
                            }
                        }

                        // Here the translation becomes the question text, and the list's first
                        // headword becomes the correct answer.
                        question.Word = randomTranslation;
                        answers.Add(new WordAnswer { Answer = translations.First().Name, IsCorrect = true });

                        for (int w = 0; w < 3; w++)
                        {
                            WordAnswer wordAnswer = new WordAnswer { IsCorrect = false };
                            string wrongTranslation = new string('.', 75);
                            wrongTransAttempts = 0;
                            while (wrongTranslation.Length > 70 || answers.Any(k => k.Answer.Equals(wrongTranslation)))
                            {
                                wrongTransAttempts++;

                                if (translationsList.Count < 2)
                                {
                                    throw new Exception(exceptionMessage);
                                }

                                int randomWordIndex = i;
                                while (randomWordIndex == i)
                                {
                                    randomWordIndex = random.Next(0, translationsList.Count);
                                }

                                ObservableCollection<Word> wrongTranslations = translationsList.ElementAt(randomWordIndex);
                                wrongTranslation = wrongTranslations.First().Name;

                                if (wrongTransAttempts > 20)
                                {
                                    throw new Exception(exceptionMessage);
                                }
                            }

                            wordAnswer.Answer = wrongTranslation;

                            answers.Add(wordAnswer);
                        }

                        var randomAnswers = answers.OrderBy(l => random.Next());

                        ObservableCollection<WordAnswer> randList = new ObservableCollection<WordAnswer>();
                        foreach (WordAnswer answer in randomAnswers)
                        {
                            randList.Add(answer);
                        }

                        question.Answers = randList;

                        resultQuestions.Add(question);
                    }
                }

                // The reversed quiz transcribes the answers, which are headwords, and leaves the
                // question's translation as it is.
                if (Settings.PreferableScript == SanskritScript.Latin)
                {
                    var latinQuestions = new ObservableCollection<QuestionAnswersWord>();
                    foreach (var question in resultQuestions)
                    {
                        var latinQuestion = new QuestionAnswersWord
                        {
                            Word = question.Word,
                            Answers = new ObservableCollection<WordAnswer>()
                        };
                        // The Select lambda assigns the transcription to each WordAnswer before
                        // yielding it, so the same answer objects are modified and then added to
                        // the new question.
                        foreach (var answer in question.Answers.Select(i => { i.Answer = i.Answer.ToTranscription(); return i; }))
                        {
                            latinQuestion.Answers.Add(answer);
                        }
                        latinQuestions.Add(latinQuestion);
                    }
                    resultQuestions = latinQuestions;
                }

                result.Questions = resultQuestions;

                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Fetches articles for each word one request at a time. For each word that yields at least
        /// one suitable article, it returns a list of those articles with cleaned translations.
        /// Words with no result, no data or no suitable article add nothing, so the list can be
        /// shorter than the input and its indexes need not match those of words.
        /// </summary>
        async Task<ObservableCollection<ObservableCollection<Word>>> GetTranslations(ObservableCollection<WordPreview> words, string dictionaries, CancellationToken cancellationToken)
        {
            try
            {
                WordsService wordsService = new WordsService();
                var translationsList = new ObservableCollection<ObservableCollection<Word>>();
                foreach (WordPreview w in words)
                {
                    // The preview's Id is used unless it is blank or "-1", in which case the
                    // lookup falls back to the word's name.
                    string wordId = !string.IsNullOrWhiteSpace(w.Id) && w.Id != "-1" ? w.Id : w.Name;
                    var result = await wordsService.GetWordArticles(wordId, dictionaries, cancellationToken);
                    if (result != null)
                    {
                        if (result.Data?.Count > 0)
                        {
                            // Only simple, non-compound articles with a non-blank translation are
                            // considered.
                            var wordsWithTranslationList = TextService.GetSimpleArticles(result.Data).Where(i =>
                            !string.IsNullOrWhiteSpace(i.Translation) && !i.IsCompound);
                            if (wordsWithTranslationList.Count() > 0)
                            {
                                // An article is usable only if its translation is under 70
                                // characters and does not contain the headword itself. It must
                                // also have no brackets, no parentheses, no characters from
                                // TextService.devaChars, and match none of the listed literal
                                // strings. The query is lazy, so Count and the foreach below each
                                // run the filter again.
                                var suitableWordsList = wordsWithTranslationList.Where(i =>
                                    i.Translation.Length < 70 &&
                                    !i.Translation.Contains(i.Name) &&
                                    !i.Translation.Equals("(in comp.)") &&
                                    !i.Translation.Equals("see below.") &&
                                    !i.Translation.Contains("[") &&
                                    !i.Translation.Contains("]") &&
                                    !i.Translation.Contains("(") &&
                                    !i.Translation.Contains(")") &&
                                    !i.Translation.Any(j => TextService.devaChars.Contains(j)) &&
                                    !i.Translation.Contains(" P.") &&
                                    !i.Translation.Contains(" A.") &&
                                    !i.Translation.Contains(" Ā.") &&
                                    !i.Translation.Contains(" U."));
                                if (suitableWordsList.Count() > 0)
                                {
                                    var preview = new ObservableCollection<Word>();
                                    foreach (Word word in suitableWordsList)
                                    {
                                        // The Word objects from the articles are modified in
                                        // place. The translation passes through the three string
                                        // extensions and then MuteHtmlAttributes, and one trailing
                                        // semicolon is removed.
                                        word.Translation = TextService.MuteHtmlAttributes(word.Translation.MonierUndouble().NormilizeDiacritic().NormalizeStress());
                                        if (word.Translation.EndsWith(";"))
                                        {
                                            word.Translation = word.Translation.Remove(word.Translation.Length - 1);
                                        }
                                        preview.Add(word);
                                    }

                                    translationsList.Add(preview);
                                }
                            }
                        }
                    }
                }

                return translationsList;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
