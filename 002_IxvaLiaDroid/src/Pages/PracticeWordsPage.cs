/*
 * Runs a four-choice word quiz, in standard or reversed direction, inside an Android activity. A
 * start button hides the start controls and fetches the rounds from GameService under a
 * cancellation token. It then fills the question text and the four answer buttons for round 0 and
 * slides a curtain view off-screen to reveal them. Each answer tap scores the pick, shows the
 * correct button, advances Round and, after a pause, either loads the next round or slides the
 * curtain back and shows the score. Round, activeAnswers, correctQuestions, wordQuizType,
 * IsLoading and view visibility are written to the bundle and rebuilt on restore. If a load was in
 * progress when the activity was recreated, restore starts the same quiz type again.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Plugin.CurrentActivity;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;
using IxvaLia.Droid.Helpers;
using IxvaLia.Droid.Services;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Android.Content.Res;
using Android.Text;
using Android.Views;
using Java.Lang;
using AlertDialog = Android.App.AlertDialog;
using Android.Animation;
using Plugin.Connectivity;
using Java.Net;
using System.Threading;
using Newtonsoft.Json;
using GameService = IxvaLia.Droid.Services.GameService;

namespace IxvaLia.Droid.Pages
{
    /// <summary>
    /// Exported = false keeps other apps from starting this activity directly.
    /// </summary>
    [Activity(Exported = false)]
    public class PracticeWordsPage : BaseActivityOld
    {
        /// <summary>
        /// Index into activeAnswers of the round now on screen, with -1 meaning no quiz is running.
        /// SetRoundQuestions sets it, BtnAnswerSelected increments it, and the curtain's closing
        /// animation resets it to -1.
        /// </summary>
        int Round = -1;

        /// <summary>
        /// One TextView serves three purposes: the not-enough-words notice, the "Loading
        /// questions..." text and the final score. Its text and visibility are saved and restored.
        /// </summary>
        TextView notEnoughWords;
        /// <summary>
        /// The curtain moves only through TranslationX. At 0 it covers the quiz area, and at minus
        /// its width it is off-screen and set to Gone.
        /// </summary>
        View viewCurtain;
        TextView txtQuestion;

        AnswerButton btnStartQuiz;
        AnswerButton btnStartQuizReversed;

        AnswerButton btnFirstAnswer;
        AnswerButton btnSecondAnswer;
        AnswerButton btnThirdAnswer;
        AnswerButton btnFourthAnswer;

        /// <summary>
        /// Rounds from GameService. Each holds a Word and an Answers list whose items 0 to 3 map to
        /// the four buttons in order, with the correct one flagged by IsCorrect. It is saved to the
        /// bundle as JSON.
        /// </summary>
        ObservableCollection<QuestionAnswersWord> activeAnswers;

        int correctQuestions = 0;
        /// <summary>
        /// Full width of an answer button, captured lazily from btnFirstAnswer the first time a
        /// show or hide animation runs, then reused as the animation's end point.
        /// </summary>
        int answerButtonWidth = 0;

        /// <summary>
        /// An exception whose Message equals this text exactly is shown to the user as a toast
        /// instead of being passed to ExceptionManager.
        /// </summary>
        const string exceptionMessage = "Not enough translations to start the practice";
        /// <summary>
        /// Records which quiz was last started, so restore can call the matching start handler
        /// again.
        /// </summary>
        GameType wordQuizType = GameType.None;

        /// <summary>
        /// Cancels an in-flight question download. It is replaced on every start and cancelled on
        /// back and on destroy.
        /// </summary>
        CancellationTokenSource tokenSource;

        /// <summary>
        /// Members are saved by name with ToString and read back with Enum.Parse, so renaming one
        /// makes restoring older saved state throw.
        /// </summary>
        enum GameType
        {
            None,
            Standart,
            Reversed
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The theme is applied before SetContentView so the layout inflates with it.
            Services.Designer.SetTheme(this);

            SetContentView(Resource.Layout.PracticeWordsPage);

            CreateActionBar(this);
            ActionBar.Title = "Words Practice  ◦  " + Resources.GetString(Resource.String.Practice);

            // FindAllViews must run first because SetAllEvents subscribes to the fields it fills.
            FindAllViews();
            SetAllEvents();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Runs on every start, so the favorite-word check is repeated each time the activity
            // becomes visible again.
            ShowInformation();
        }

        /// <summary>
        /// Each visibility flag stores "not Gone", so an Invisible view counts as shown. The two
        /// start buttons are read from btnStartQuiz alone and the four answer buttons from
        /// btnFirstAnswer alone, because the code always toggles each group together.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutInt("round", Round);
            outState.PutString("activeAnswers", JsonConvert.SerializeObject(activeAnswers));
            outState.PutBoolean("notEnoughWordsShown", notEnoughWords.Visibility != ViewStates.Gone);
            outState.PutString("notEnoughText", notEnoughWords.Text);
            outState.PutBoolean("isCurtainUp", viewCurtain.Visibility != ViewStates.Gone);
            outState.PutBoolean("isQuestionShown", txtQuestion.Visibility != ViewStates.Gone);
            outState.PutBoolean("isStartPlayShown", btnStartQuiz.Visibility != ViewStates.Gone);
            outState.PutBoolean("isAnswerButtonsShown", btnFirstAnswer.Visibility != ViewStates.Gone);
            outState.PutInt("correctAnswers", correctQuestions);
            outState.PutBoolean("isLoading", IsLoading);
            outState.PutString("gameType", wordQuizType.ToString());
        }

        /// <summary>
        /// The order matters here. Views and counters are restored first, then the current round is
        /// rebuilt from Round and activeAnswers. The quiz type and loading flag are read last, and
        /// if a load was interrupted its start handler runs again from scratch.
        /// </summary>
        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);

            if (savedInstanceState.ContainsKey("round"))
                Round = savedInstanceState.GetInt("round", -1);

            if (savedInstanceState.ContainsKey("activeAnswers"))
            {
                string json = savedInstanceState.GetString("activeAnswers");
                if (!string.IsNullOrWhiteSpace(json))
                    activeAnswers = JsonConvert.DeserializeObject<ObservableCollection<QuestionAnswersWord>>(json);
            }

            if (savedInstanceState.ContainsKey("notEnoughWordsShown"))
            {
                bool isShown = savedInstanceState.GetBoolean("notEnoughWordsShown");
                notEnoughWords.Visibility = isShown ? ViewStates.Visible : ViewStates.Gone;
            }

            if (savedInstanceState.ContainsKey("notEnoughText"))
            {
                string notEnoughText = savedInstanceState.GetString("notEnoughText", null);
                if (!string.IsNullOrWhiteSpace(notEnoughText))
                    notEnoughWords.Text = notEnoughText;
            }

            if (savedInstanceState.ContainsKey("isCurtainUp"))
            {
                bool isCurtainUp = savedInstanceState.GetBoolean("isCurtainUp");
                viewCurtain.Visibility = isCurtainUp ? ViewStates.Visible : ViewStates.Gone;
            }

            if (savedInstanceState.ContainsKey("isQuestionShown"))
            {
                bool isQuestionShown = savedInstanceState.GetBoolean("isQuestionShown");
                txtQuestion.Visibility = isQuestionShown ? ViewStates.Visible : ViewStates.Gone;
            }

            if (savedInstanceState.ContainsKey("isStartPlayShown"))
            {
                bool isStartPlayShown = savedInstanceState.GetBoolean("isStartPlayShown");
                btnStartQuizReversed.Visibility = btnStartQuiz.Visibility = isStartPlayShown
                    ? ViewStates.Visible : ViewStates.Gone;
            }

            if (savedInstanceState.ContainsKey("isAnswerButtonsShown"))
            {
                bool areAnswerButtonsShown = savedInstanceState.GetBoolean("isAnswerButtonsShown");
                btnFirstAnswer.Visibility = btnSecondAnswer.Visibility =
                    btnThirdAnswer.Visibility = btnFourthAnswer.Visibility = areAnswerButtonsShown
                    ? ViewStates.Visible : ViewStates.Gone;
            }

            if (savedInstanceState.ContainsKey("correctAnswers"))
            {
                correctQuestions = savedInstanceState.GetInt("correctAnswers", -1);
            }

            // Example: Round 3 with 10 rounds redisplays round 3 and re-arms the buttons. Round 10
            // with 10 rounds means every question was answered, so the buttons are disabled and
            // the curtain closes onto the score.
            if (Round != -1 && activeAnswers.Count > 0)
            {
                if (activeAnswers.Count > Round)
                {
                    SetRoundQuestions(Round);
                    SetAnswerButtonEvents();
                }
                else
                {
                    UnsetAnswerButtonEvents();
                    CloseCurtain(() => ShowFinalScore());
                }
            }

            if (savedInstanceState.ContainsKey("gameType"))
            {
                string gameTypeString = savedInstanceState.GetString("gameType", GameType.None.ToString());
                // Enum.Parse throws if the stored string is not a GameType member name.
                wordQuizType = (GameType)System.Enum.Parse(typeof(GameType), gameTypeString);
            }

            if (savedInstanceState.ContainsKey("isLoading"))
            {
                IsLoading = savedInstanceState.GetBoolean("isLoading");
            }

            // The repeated start handler resets correctQuestions, cancels any earlier token and
            // downloads a fresh set of rounds.
            if (IsLoading && wordQuizType != GameType.None)
            {
                if (wordQuizType == GameType.Standart)
                {
                    BtnStartQuiz_Click(this, EventArgs.Empty);
                }
                else if (wordQuizType == GameType.Reversed)
                {
                    BtnStartQuizReversed_Click(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Slides the curtain back over the quiz from the left in 300 ms. If the curtain sits at
        /// TranslationX 0 (after a failed start or a restore), it is first moved one screen width
        /// to the left. The 1 ms delay lets that position apply, so the animation has a distance to
        /// cover. The end action shows the start buttons, sets Round to -1 and only then runs
        /// finalAction, which still has correctQuestions and activeAnswers to read.
        /// </summary>
        private async void CloseCurtain(Action finalAction = null)
        {
            if (viewCurtain.TranslationX == 0)
            {
                var width = Resources.DisplayMetrics.WidthPixels;
                viewCurtain.TranslationX = -1 * width;
                await Task.Delay(1);
            }

            viewCurtain.Visibility = ViewStates.Visible;
            viewCurtain.Animate()
                .SetDuration(300)
                .TranslationX(0)
                .WithEndAction(new Runnable(() =>
                {
                    btnStartQuiz.Visibility = ViewStates.Visible;
                    btnStartQuizReversed.Visibility = ViewStates.Visible;
                    Round = -1;
                    finalAction?.Invoke();
                }))
                .Start();
        }

        public override void OnBackPressed()
        {
            HideToast();
            // Cancels a pending download before the base call finishes the activity.
            tokenSource?.Cancel();
            base.OnBackPressed();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Also covers destruction that is not triggered by back, such as recreation. In that
            // case the new instance's restore restarts the load if isLoading was saved.
            tokenSource?.Cancel();
        }

        private void FindAllViews()
        {
            // The layout id notEnoughFavorites backs the notEnoughWords field.
            notEnoughWords = FindViewById<TextView>(Resource.Id.notEnoughFavorites);
            viewCurtain = FindViewById<View>(Resource.Id.viewCurtain);

            txtQuestion = FindViewById<TextView>(Resource.Id.txtQuestion);

            btnStartQuiz = FindViewById<AnswerButton>(Resource.Id.btnStartQuiz);
            btnStartQuizReversed = FindViewById<AnswerButton>(Resource.Id.btnStartQuizReversed);

            btnFirstAnswer = FindViewById<AnswerButton>(Resource.Id.btnFirstAnswer);
            btnSecondAnswer = FindViewById<AnswerButton>(Resource.Id.btnSecondAnswer);
            btnThirdAnswer = FindViewById<AnswerButton>(Resource.Id.btnThirdAnswer);
            btnFourthAnswer = FindViewById<AnswerButton>(Resource.Id.btnFourthAnswer);
        }

        /// <summary>
        /// The start handlers are attached once here. The answer handlers are attached and detached
        /// each round by SetAnswerButtonEvents and UnsetAnswerButtonEvents.
        /// </summary>
        private void SetAllEvents()
        {
            btnStartQuiz.ClickAfterAnimation += BtnStartQuiz_Click;
            btnStartQuizReversed.ClickAfterAnimation += BtnStartQuizReversed_Click;
        }

        /// <summary>
        /// Each += adds another subscription, so callers unset the handlers before calling this
        /// again; otherwise one tap would run BtnAnswerSelected more than once.
        /// </summary>
        private void SetAnswerButtonEvents()
        {
            btnFirstAnswer.Click += BtnAnswerSelected;
            btnSecondAnswer.Click += BtnAnswerSelected;
            btnThirdAnswer.Click += BtnAnswerSelected;
            btnFourthAnswer.Click += BtnAnswerSelected;

            btnFirstAnswer.Enabled = true;
            btnSecondAnswer.Enabled = true;
            btnThirdAnswer.Enabled = true;
            btnFourthAnswer.Enabled = true;
        }

        /// <summary>
        /// Starts a standard quiz. It hides the start buttons, shows the loading text, checks
        /// connectivity and downloads the rounds. It then fills round 0, slides the curtain away
        /// and arms the answer buttons. Cancellation and socket errors silently put the curtain
        /// back at 0 and re-show the start buttons. Unknown-host and connect errors add a
        /// no-connection toast. Any other error either shows the exceptionMessage toast or goes to
        /// ExceptionManager.
        /// </summary>
        private async void BtnStartQuiz_Click(object sender, EventArgs e)
        {
            try
            {
                correctQuestions = 0;

                btnStartQuiz.Visibility = ViewStates.Gone;
                btnStartQuizReversed.Visibility = ViewStates.Gone;
                notEnoughWords.Text = "Loading questions...";
                IsLoading = true;
                // The type is set before any await, so a save during loading records which start
                // to repeat.
                wordQuizType = GameType.Standart;
                notEnoughWords.Visibility = ViewStates.Visible;

                // The curtain width is read while the curtain is still laid out and later used as
                // the slide distance.
                var width = viewCurtain.Width;
                // Yields to the UI thread so the hidden buttons and loading text are drawn before
                // the network work.
                await Task.Delay(1);

                // This early return leaves the curtain in place, and the finally block still
                // clears IsLoading.
                if (new WordsService().IsConnected == false)
                {
                    ShowToast(Messager.NoConnectionMessage);
                    notEnoughWords.Visibility = ViewStates.Gone;
                    btnStartQuiz.Visibility = ViewStates.Visible;
                    btnStartQuizReversed.Visibility = ViewStates.Visible;
                    return;
                }

                var gameService = new GameService();

                // Cancels the token of any earlier start, so only this call's token governs the
                // new download.
                tokenSource?.Cancel();
                tokenSource = new CancellationTokenSource();
                CancellationToken ct = tokenSource.Token;


                activeAnswers = await gameService.GetWordQuizAnswers(ct);

                notEnoughWords.Visibility = ViewStates.Gone;
                IsLoading = false;

                // The round is filled before the curtain slides, so the content is already in
                // place when it is revealed.
                SetRoundQuestions(0);

                // Moves the curtain left by its full width over 300 ms, then sets it to Gone.
                viewCurtain.Animate()
                    .SetDuration(300)
                    .TranslationX(-1 * width)
                    .WithEndAction(new Runnable(() =>
                    {
                        viewCurtain.Visibility = ViewStates.Gone;
                    }))
                    .Start();

                // The answer buttons are armed only after activeAnswers holds data.
                SetAnswerButtonEvents();

                EventAnalyst.TrackEvent(SanEvents.practice_color);
            }
            catch (System.OperationCanceledException)
            {
                viewCurtain.TranslationX = 0;
                notEnoughWords.Visibility = ViewStates.Gone;
                btnStartQuiz.Visibility = ViewStates.Visible;
                btnStartQuizReversed.Visibility = ViewStates.Visible;
            }
            catch (UnknownHostException uhExc)
            {
                ShowToast(Messager.NoConnectionMessage);
                notEnoughWords.Visibility = ViewStates.Gone;
                btnStartQuiz.Visibility = ViewStates.Visible;
                btnStartQuizReversed.Visibility = ViewStates.Visible;
            }
            catch (ConnectException unExc)
            {
                ShowToast(Messager.NoConnectionMessage);
                notEnoughWords.Visibility = ViewStates.Gone;
                btnStartQuiz.Visibility = ViewStates.Visible;
                btnStartQuizReversed.Visibility = ViewStates.Visible;
            }
            catch (SocketException soExc)
            {
                viewCurtain.TranslationX = 0;
                notEnoughWords.Visibility = ViewStates.Gone;
                btnStartQuiz.Visibility = ViewStates.Visible;
                btnStartQuizReversed.Visibility = ViewStates.Visible;
            }
            catch (System.Exception exc)
            {
                // Only an exact match of exceptionMessage is shown to the user; every other
                // message is handled by ExceptionManager.
                if (exc != null && !string.IsNullOrEmpty(exc.Message) && exc.Message.Equals(exceptionMessage))
                    ShowToast(exc.Message);
                else
                    ExceptionManager.HandleException(exc);

                viewCurtain.TranslationX = 0;
                notEnoughWords.Visibility = ViewStates.Gone;
                btnStartQuiz.Visibility = ViewStates.Visible;
                btnStartQuizReversed.Visibility = ViewStates.Visible;
            }
            finally
            {
                // Runs on every path, including the early no-connection return.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Milliseconds ShowAnswerButtons waits before its grow animation starts.
        /// </summary>
        const int delayAnimationStart = 700;

        /// <summary>
        /// Waits delayAnimationStart ms, then collapses all four buttons to width 0 with their text
        /// removed and makes them visible. Over 250 ms it animates the width from 0 up to
        /// answerButtonWidth through WidthReducerAnimation listeners. At the end it restores each
        /// button's saved text and runs the callback.
        /// </summary>
        private async void ShowAnswerButtons(Action animationCompleteAction = null)
        {
            await Task.Delay(delayAnimationStart);

            // The width is captured before SetWidth(0) below, because after that call the buttons
            // would report a collapsed width. Example: a laid-out width of 480 makes the animation
            // run from 0 to 480 on this call and every later one.
            if(answerButtonWidth == 0)
                answerButtonWidth = btnFirstAnswer.Width;

            btnFirstAnswer.SetWidth(0);
            btnSecondAnswer.SetWidth(0);
            btnThirdAnswer.SetWidth(0);
            btnFourthAnswer.SetWidth(0);

            string txt1 = btnFirstAnswer.Text;
            string txt2 = btnSecondAnswer.Text;
            string txt3 = btnThirdAnswer.Text;
            string txt4 = btnFourthAnswer.Text;

            btnFirstAnswer.Text = null;
            btnSecondAnswer.Text = null;
            btnThirdAnswer.Text = null;
            btnFourthAnswer.Text = null;

            btnFirstAnswer.Visibility = ViewStates.Visible;
            btnSecondAnswer.Visibility = ViewStates.Visible;
            btnThirdAnswer.Visibility = ViewStates.Visible;
            btnFourthAnswer.Visibility = ViewStates.Visible;

            ValueAnimator animation = ValueAnimator.OfInt(0, answerButtonWidth);

            animation.AddUpdateListener(new WidthReducerAnimation(btnFirstAnswer));
            animation.AddUpdateListener(new WidthReducerAnimation(btnSecondAnswer));
            animation.AddUpdateListener(new WidthReducerAnimation(btnThirdAnswer));
            animation.AddUpdateListener(new WidthReducerAnimation(btnFourthAnswer));

            animation.SetDuration(250);
            animation.AnimationEnd += (sen, ev) =>
            {
                btnFirstAnswer.Text = txt1;
                btnSecondAnswer.Text = txt2;
                btnThirdAnswer.Text = txt3;
                btnFourthAnswer.Text = txt4;

                animationCompleteAction?.Invoke();
            };
            animation.Start();
        }

        /// <summary>
        /// Reverse of ShowAnswerButtons, animating the width from answerButtonWidth down to 0. With
        /// animated false the duration is 0, so AnimationEnd still fires and the end state applies
        /// at once. The buttons end up Invisible, so they keep their layout space, and their text
        /// is put back for the next show.
        /// </summary>
        private void HideAnswerButtons(bool animated, Action afterAnimationAction = null)
        {
            if (answerButtonWidth == 0)
                answerButtonWidth = btnFirstAnswer.Width;

            string txt1 = btnFirstAnswer.Text;
            string txt2 = btnSecondAnswer.Text;
            string txt3 = btnThirdAnswer.Text;
            string txt4 = btnFourthAnswer.Text;

            btnFirstAnswer.Text = null;
            btnSecondAnswer.Text = null;
            btnThirdAnswer.Text = null;
            btnFourthAnswer.Text = null;

            ValueAnimator animation = ValueAnimator.OfInt(answerButtonWidth, 0);

            animation.AddUpdateListener(new WidthReducerAnimation(btnFirstAnswer));
            animation.AddUpdateListener(new WidthReducerAnimation(btnSecondAnswer));
            animation.AddUpdateListener(new WidthReducerAnimation(btnThirdAnswer));
            animation.AddUpdateListener(new WidthReducerAnimation(btnFourthAnswer));

            if(animated)
                animation.SetDuration(250);
            else
                animation.SetDuration(0);

            animation.AnimationEnd += (sen, ev) =>
            {
                btnFirstAnswer.Visibility = ViewStates.Invisible;
                btnSecondAnswer.Visibility = ViewStates.Invisible;
                btnThirdAnswer.Visibility = ViewStates.Invisible;
                btnFourthAnswer.Visibility = ViewStates.Invisible;

                btnFirstAnswer.Text = txt1;
                btnSecondAnswer.Text = txt2;
                btnThirdAnswer.Text = txt3;
                btnFourthAnswer.Text = txt4;

                afterAnimationAction?.Invoke();
            };

            animation.Start();
        }

        /// <summary>
        /// Starts a reversed quiz, mirroring BtnStartQuiz_Click with GetWordQuizReversedAnswers and
        /// a separate analytics event. Here the curtain animation starts before round 0 is filled,
        /// and IsLoading is cleared only after the buttons are armed.
        /// </summary>
        private async void BtnStartQuizReversed_Click(object sender, EventArgs e)
        {
            try
            {
                correctQuestions = 0;

                btnStartQuiz.Visibility = ViewStates.Gone;
                btnStartQuizReversed.Visibility = ViewStates.Gone;
                notEnoughWords.Text = "Loading questions...";
                IsLoading = true;

                // Set before any await so a save during loading records the reversed type for
                // restore.
                wordQuizType = GameType.Reversed;

                notEnoughWords.Visibility = ViewStates.Visible;

                var width = viewCurtain.Width;
                await Task.Delay(1);

                if (new WordsService().IsConnected == false)
                {
                    ShowToast(Messager.NoConnectionMessage);
                    notEnoughWords.Visibility = ViewStates.Gone;
                    btnStartQuiz.Visibility = ViewStates.Visible;
                    btnStartQuizReversed.Visibility = ViewStates.Visible;
                    return;
                }

                var gameService = new GameService();

                tokenSource?.Cancel();
                tokenSource = new CancellationTokenSource();
                CancellationToken ct = tokenSource.Token;

                // The token replaced just above lets back or destroy cancel this download.
                activeAnswers = await gameService.GetWordQuizReversedAnswers(ct);

                notEnoughWords.Visibility = ViewStates.Gone;

                viewCurtain.Animate()
                     .SetDuration(300)
                     .TranslationX(-1 * width)
                     .WithEndAction(new Runnable(() =>
                     {
                         viewCurtain.Visibility = ViewStates.Gone;
                     }))
                     .Start();

                SetRoundQuestions(0);
                SetAnswerButtonEvents();
                IsLoading = false;

                EventAnalyst.TrackEvent(SanEvents.practice_color_reversed);
            }
            catch (System.OperationCanceledException)
            {
                viewCurtain.TranslationX = 0;
                notEnoughWords.Visibility = ViewStates.Gone;
                btnStartQuiz.Visibility = ViewStates.Visible;
                btnStartQuizReversed.Visibility = ViewStates.Visible;
            }
            catch (UnknownHostException uhExc)
            {
                ShowToast(Messager.NoConnectionMessage);
                notEnoughWords.Visibility = ViewStates.Gone;
                btnStartQuiz.Visibility = ViewStates.Visible;
                btnStartQuizReversed.Visibility = ViewStates.Visible;
            }
            catch (ConnectException unExc)
            {
                ShowToast(Messager.NoConnectionMessage);
                notEnoughWords.Visibility = ViewStates.Gone;
                btnStartQuiz.Visibility = ViewStates.Visible;
                btnStartQuizReversed.Visibility = ViewStates.Visible;
            }
            catch (SocketException soExc)
            {
                viewCurtain.TranslationX = 0;
                notEnoughWords.Visibility = ViewStates.Gone;
                btnStartQuiz.Visibility = ViewStates.Visible;
                btnStartQuizReversed.Visibility = ViewStates.Visible;
            }
            catch (System.Exception exc)
            {
                if (exc != null && !string.IsNullOrEmpty(exc.Message) && exc.Message.Equals(exceptionMessage))
                    ShowToast(exc.Message);
                else
                    ExceptionManager.HandleException(exc);

                viewCurtain.TranslationX = 0;
                notEnoughWords.Visibility = ViewStates.Gone;
                btnStartQuiz.Visibility = ViewStates.Visible;
                btnStartQuizReversed.Visibility = ViewStates.Visible;
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Removing a delegate that is not subscribed does nothing for C# events, so this is
        /// harmless to call twice, as the finish branch of BtnAnswerSelected does.
        /// </summary>
        private void UnsetAnswerButtonEvents()
        {
            btnFirstAnswer.Click -= BtnAnswerSelected;
            btnSecondAnswer.Click -= BtnAnswerSelected;
            btnThirdAnswer.Click -= BtnAnswerSelected;
            btnFourthAnswer.Click -= BtnAnswerSelected;

            btnFirstAnswer.Enabled = false;
            btnSecondAnswer.Enabled = false;
            btnThirdAnswer.Enabled = false;
            btnFourthAnswer.Enabled = false;
        }

        /// <summary>
        /// Handles one answer tap. Handlers are removed first, so no second tap counts during the
        /// 1800 ms feedback pause. The tapped button's id is mapped to an index 0 to 3 and checked
        /// against answers at that index. A correct pick adds a point; a wrong pick also marks and
        /// animates the correct button. Round advances before the pause. Then either the next round
        /// is filled and the buttons re-armed, or the curtain closes onto the score. Any exception
        /// goes to ExceptionManager.
        /// </summary>
        private async void BtnAnswerSelected(object sender, EventArgs e)
        {
            try
            {
                UnsetAnswerButtonEvents();

                var answers = activeAnswers.ElementAt(Round).Answers;

                var selectedButton = sender as AnswerButton;
                AnswerButton buttonCorrect = null;

                int viewID = selectedButton.Id;
                // Stays 0 if the sender matches none of the four button ids.
                int pickedIndex = 0;

                if (viewID == btnFirstAnswer.Id)
                    pickedIndex = 0;
                else if (viewID == btnSecondAnswer.Id)
                    pickedIndex = 1;
                else if (viewID == btnThirdAnswer.Id)
                    pickedIndex = 2;
                else if (viewID == btnFourthAnswer.Id)
                    pickedIndex = 3;

                if (answers.ElementAt(pickedIndex).IsCorrect)
                {
                    correctQuestions++;
                    selectedButton.SetAnswerState(AnswerButton.AnsweredState.AnseredCorrect);
                }
                else
                {
                    selectedButton.SetAnswerState(AnswerButton.AnsweredState.AnsweredWrong);

                    // If no answer has IsCorrect set, First throws and the catch below passes the
                    // exception to ExceptionManager.
                    switch (answers.IndexOf(answers.First(i => i.IsCorrect)))
                    {
                        case 0: buttonCorrect = btnFirstAnswer; break;
                        case 1: buttonCorrect = btnSecondAnswer; break;
                        case 2: buttonCorrect = btnThirdAnswer; break;
                        case 3: buttonCorrect = btnFourthAnswer; break;
                    }

                    buttonCorrect.SetAnswerState(AnswerButton.AnsweredState.AnseredCorrect);
                    buttonCorrect.PlayClickAnimation();
                }

                // Advancing before the pause means a save during the pause records the next round.
                // Example: with 10 rounds, answering round 9 sets Round to 10, so Count > Round is
                // false and the quiz ends.
                Round++;

                // The pause keeps the correct and wrong states visible before they are cleared.
                await Task.Delay(1800);

                selectedButton.SetAnswerState(AnswerButton.AnsweredState.NotAnswered);

                if (buttonCorrect != null)
                    buttonCorrect.SetAnswerState(AnswerButton.AnsweredState.NotAnswered);

                if (activeAnswers.Count > Round)
                {
                    SetRoundQuestions(Round);
                    SetAnswerButtonEvents();
                }
                else
                {
                    UnsetAnswerButtonEvents();
                    CloseCurtain(() => ShowFinalScore());

                    EventAnalyst.TrackEvent(SanEvents.practice_color_end);
                }
            }
            catch(System.Exception exc)
            {
                ExceptionManager.HandleException(exc);
            }
        }

        private void ShowFinalScore()
        {
            notEnoughWords.Visibility = ViewStates.Visible;
            // Example: 7 correct picks over 10 rounds shows "Your score: 7 / 10".
            notEnoughWords.Text = $"Your score: {correctQuestions} / {activeAnswers.Count}";
        }

        /// <summary>
        /// Fills the question and the four buttons from one round, with each text italicized and
        /// then bolded as a spannable. It needs at least four answers, whose positions 0 to 3 map
        /// to the buttons in the same order BtnAnswerSelected uses. ElementAt throws if round is
        /// out of range. Round is assigned only after every view has been filled.
        /// </summary>
        private void SetRoundQuestions(int round)
        {
            var activeRound = activeAnswers.ElementAt(round);

            txtQuestion.SetText(TextServiceAndroid
                .Boldize(TextServiceAndroid.Italicize(new SpannableString(activeRound.Word))), TextView.BufferType.Spannable);

            btnFirstAnswer.SetText(TextServiceAndroid.Boldize(TextServiceAndroid.Italicize(
                new SpannableString(activeRound.Answers[0].Answer))), TextView.BufferType.Spannable);
            btnSecondAnswer.SetText(TextServiceAndroid.Boldize(TextServiceAndroid.Italicize(
                new SpannableString(activeRound.Answers[1].Answer))), TextView.BufferType.Spannable);
            btnThirdAnswer.SetText(TextServiceAndroid.Boldize(TextServiceAndroid.Italicize(
                new SpannableString(activeRound.Answers[2].Answer))), TextView.BufferType.Spannable);
            btnFourthAnswer.SetText(TextServiceAndroid.Boldize(TextServiceAndroid.Italicize(
                new SpannableString(activeRound.Answers[3].Answer))), TextView.BufferType.Spannable);

            Round = round;
        }

        private void ShowInformation()
        {
            // With fewer than 5 favorite words, the notice is shown and both start buttons are
            // hidden. With 5 or more, nothing on screen changes.
            if (IxvaLia.Core.Settings.FavoriteWords.Length < 5)
            {
                notEnoughWords.Visibility = ViewStates.Visible;
                btnStartQuiz.Visibility = ViewStates.Gone;
                btnStartQuizReversed.Visibility = ViewStates.Gone;
                return;
            }
        }
    }
}
