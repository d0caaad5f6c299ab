/*
 * Runs a word quiz built from up to five random words in the user's favorites. LoadQuestions asks
 * GameService for a normal or reversed quiz and reports the outcome through QuestionLoadStatus and
 * the QuestionsLoaded event. SelectAnswer scores a tap, then after a pause moves Round on through
 * SetRoundQuestions, which raises RoundChanged for each question and GameFinished once Round
 * passes the last one. Round, CurrentQuestion and roundFinished are shared by these steps, so
 * questions must be loaded before SelectAnswer or GetRightAnswerInd is called.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using IxvaLia.Core.Extensions;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;

namespace IxvaLia.Core.Pages
{
    public class WordsPracticePage : BasePage
    {
        /// <summary>
        /// QuizStatus starts as NotStarted because it is the zero value, and InGame and Finished
        /// take 2 and 3 implicitly.
        /// </summary>
        public enum GameStatus
        {
            NotStarted = 0,
            Canceled = 1,
            InGame,
            Finished
        }

        public enum SanGames
        {
            WordQuiz = 0,
            WordQuizReversed
        }

        /// <summary>
        /// -1 means no question is current, and GetRightAnswerInd returns -1 while it holds.
        /// </summary>
        public int Round { get; set; } = -1;
        public string Title => "Words Practice  ◦  IxvaLia";
        public string GameTitle { get; set; }

        /// <summary>
        /// SelectAnswer sets this and SetRoundQuestions clears it, so only the first answer to each
        /// question is scored.
        /// </summary>
        bool roundFinished;
        bool isSavingResult;
        public QuestionAnswersWord CurrentQuestion;
        public ObservableCollection<QuestionAnswersWord> ActiveQuestions { get; set; }
        public int CorrectQuestions { get; set; }
        public LoadStatus? QuestionLoadStatus { get; private set; }

        public event EventHandler QuestionsLoaded;
        public event EventHandler<int> RoundChanged;
        public event EventHandler GameFinished;
        public event EventHandler<bool> CurtainOpened;
        public event EventHandler<bool> CurtainClosed;
        public GameStatus QuizStatus { get; private set; }
        public string NotEnoughWordsToStartMessage { get; } = "Not enough translations to start the practice";
        public string NoDictSelectedMessage { get; }
        public string LackOfWordsInDictMessage { get; }

        /// <summary>
        /// At most one message is set: with fewer than 5 favorites the dictionary check is skipped,
        /// so NoDictSelectedMessage stays null even when no dictionary is selected.
        /// </summary>
        public WordsPracticePage()
        {
            if (Settings.FavoriteWords.Length < 5)
            {
                LackOfWordsInDictMessage = "Add at least 5 words to your dictionary to start practice.";
                return;
            }

            if (!Settings.IsAnyDictionary)
            {
                NoDictSelectedMessage = "Select at least one dictionary in the settings.";
                return;
            }
        }

        /// <summary>
        /// The method is async void, so callers learn the outcome only from QuestionLoadStatus and
        /// QuestionsLoaded, and every failure inside the try is caught here.
        /// </summary>
        public async void LoadQuestions(SanGames type)
        {
            // GetFavoriteWords returns null when there are no favorites, which leads to the else
            // branch below: Finished with no questions loaded.
            var randomWords = GetFavoriteWords(5);

            if (randomWords?.Count > 0)
            {
                var service = new GameService();
                // Offline is reported as Fail and no request is sent.
                if (!BaseNetworkService.IsConnected)
                {
                    MessageService.ShowNoConnection(this);
                    QuestionLoadStatus = LoadStatus.Fail;
                    QuestionsLoaded?.Invoke(this, EventArgs.Empty);
                    return;
                }

                ObservableTokenSource activeToken = null;
                try
                {
                    // If this token is cancelled, the OperationCanceledException handler below
                    // reports Fail with a timeout message.
                    tokenSource = RecreateTokenSource(tokenSource, defaultTimeout);
                    activeToken = tokenSource;

                    IsLoading = true;

                    QuizSet quiz = null;
                    switch (type)
                    {
                        case SanGames.WordQuiz:
                            quiz = await service.GetQuizQuestions(randomWords, service.GetOriginParameter(), activeToken.Token);
                            break;
                        case SanGames.WordQuizReversed:
                            quiz = await service.GetQuizReversedQuestions(randomWords, service.GetOriginParameter(), activeToken.Token);
                            break;
                    }

                    // When quiz is null, QuestionLoadStatus keeps its earlier value, but the
                    // finally block still raises QuestionsLoaded.
                    if (quiz != null)
                    {
                        if (quiz.Error != null)
                        {
                            MessageService.ShowAndTrackError(quiz.Error, this);
                            QuestionLoadStatus = LoadStatus.Fail;
                            // Returning here still runs the finally block, so listeners get
                            // QuestionsLoaded with the status already set to Fail.
                            return;
                        }

                        if (quiz.Questions?.Count > 0)
                        {
                            ActiveQuestions = quiz.Questions;
                            CorrectQuestions = 0;
                            // Round is reset to 0 and the first question is made current, so
                            // RoundChanged fires before QuestionsLoaded is raised in the finally
                            // block.
                            Round = 0;
                            SetRoundQuestions(Round);

                            EventAnalyst.TrackEvent(type == SanGames.WordQuiz
                                ? SanEvents.PlayingWordQuiz
                                : SanEvents.PlayingWordQuizReversed);
                        }
                        else
                        {
                            // An empty question list shows a message but still ends as Finished,
                            // and ActiveQuestions keeps whatever it held before.
                            MessageService.ShowMessage(NotEnoughWordsToStartMessage);
                        }
                        QuestionLoadStatus = LoadStatus.Finished;
                    }
                }
                catch (OperationCanceledException)
                {
                    QuestionLoadStatus = LoadStatus.Fail;
                    MessageService.ShowTimeOut(this);
                }
                catch (Exception ex)
                {
                    QuestionLoadStatus = LoadStatus.Fail;
                    MessageService.ShowAndTrackError(ex, this);
                }
                finally
                {
                    IsLoading = false;
                    QuestionsLoaded?.Invoke(this, EventArgs.Empty);
                }
            }
            else
            {
                QuestionLoadStatus = LoadStatus.Finished;
                QuestionsLoaded?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// An index past the end finishes the game. For example, with 5 questions, index 5 raises
        /// GameFinished and records the finish event. Clearing roundFinished first lets the next
        /// question take an answer.
        /// </summary>
        private void SetRoundQuestions(int questionInd)
        {
            roundFinished = false;
            if (questionInd < ActiveQuestions.Count)
            {
                CurrentQuestion = ActiveQuestions.ElementAt(questionInd);
                QuizStatus = GameStatus.InGame;
                RoundChanged?.Invoke(this, questionInd);
            }
            else
            {
                QuizStatus = GameStatus.Finished;
                GameFinished?.Invoke(this, EventArgs.Empty);

                EventAnalyst.TrackEvent(SanEvents.FinishedWordQuiz);
            }
        }

        /// <summary>
        /// GameFinished is raised here as well, so listeners tell a cancel from a finish by
        /// QuizStatus, and a pending delayed advance checks for Canceled and stops.
        /// </summary>
        public void CancelGame()
        {
            QuizStatus = GameStatus.Canceled;
            GameFinished?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The result is returned at once, but the advance runs on the thread pool after 1600 ms,
        /// so RoundChanged or GameFinished is raised off the caller's thread.
        /// </summary>
        public bool SelectAnswer(int answerInd)
        {
            // A second tap during the pause is not counted and does not move Round again.
            if (roundFinished)
                return false;
            roundFinished = true;
            // The right index is read now, before the delayed advance replaces CurrentQuestion.
            var rightAnswerInd = GetRightAnswerInd();
            Task.Run(async () =>
            {
                await Task.Delay(1600);
                // A game canceled during the pause stays canceled.
                if (QuizStatus == GameStatus.Canceled)
                    return;
                SetRoundQuestions(++Round);
            });

            if (answerInd == rightAnswerInd)
            {
                CorrectQuestions++;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the position of the first answer marked correct. For example, flags [false,
        /// true, false, false] give 1. First throws InvalidOperationException if no answer is
        /// marked correct.
        /// </summary>
        public int GetRightAnswerInd()
        {
            int correctAnswer = -1;
            if (Round > -1)
            {
                var answers = CurrentQuestion.Answers;
                correctAnswer = answers.IndexOf(answers.First(i => i.IsCorrect));
            }
            return correctAnswer;
        }

        /// <summary>
        /// Each favorite is read as an array holding an id at index 0 and a name at index 1, and an
        /// empty id becomes "-1". Favorites are ordered by random keys and the first quantity are
        /// taken, so 3 favorites give 3 previews. With no favorites the method returns null, not an
        /// empty collection.
        /// </summary>
        private ObservableCollection<WordPreview> GetFavoriteWords(int quantity)
        {
            ObservableCollection<WordPreview> wordPreviews = null;

            Random rnd = new Random();
            var randWords = Settings.FavoriteWords.OrderBy(i => rnd.Next()).Take(quantity);

            if (randWords != null && randWords.Count() > 0)
            {
                wordPreviews = new ObservableCollection<WordPreview>();
                foreach (var word in randWords)
                {
                    wordPreviews.Add(new WordPreview
                    {
                        Id = string.IsNullOrEmpty(word[0]) ? "-1" : word[0],
                        Name = word[1]
                    });
                }
            }
            return wordPreviews;
        }
    }
}
