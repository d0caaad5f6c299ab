/*
 * Shows either the declension table of a noun or the full conjugation of a verb, chosen by the
 * intent extras: a non-empty "gender" selects the declension path, otherwise "group" (the verb
 * class) selects the conjugation path. OnCreate folds a few pronoun spellings into one stem, sets
 * the title, and then either starts a load or rebuilds the screen from the JSON that
 * OnSaveInstanceState wrote. LoadDeclension runs on the UI thread, maps the stem back to a
 * gender-specific headword, queries WordsService and falls back to the Panini generator.
 * LoadConjugation runs on a worker task, filters the service result by class and hands grouped
 * lists to SetConjugations, which builds the views. One CancellationTokenSource, replaced by
 * GetNewCancellationToken, works with loadedConjType so that a newer type choice drops the result
 * of an older run. The Get* helpers flatten the same data into model objects that describe a
 * shareable Firebase dynamic link, and its result arrives in OnComplete.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using IxvaLia.Core;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;
using IxvaLia.Droid.Services;
using IxvaLia.Droid.Services.NotUsed;
using WordsService = IxvaLia.Droid.Services.NotUsed.WordsService;
using EventAnalyst = IxvaLia.Core.Services.EventAnalyst;
using Panini = IxvaLia.Droid.Services.Panini;
using IxvaLia.Droid.Templates;
using NorraZo.Core.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxvaLia.Droid.Pages
{
    [Activity(Label = "Conjugation Word", Exported = false)]
    public class ConjugationPage : BaseActivityOld, global::Android.Gms.Tasks.IOnCompleteListener
    {
        /// <summary>
        /// Declension list; it is found only on the noun layout and stays null on the verb path.
        /// </summary>
        private ListView listViewDeclensions;
        private TableLayout layout;

        /// <summary>
        /// True once a load has finished, whether or not it found anything. It is saved across
        /// recreation so that a finished empty result is not fetched again, and OnLinkClick
        /// requires it before forming a share link.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// Source of the token for the current conjugation load. GetNewCancellationToken cancels
        /// and replaces it, and a back press cancels it.
        /// </summary>
        private CancellationTokenSource cts;
        /// <summary>
        /// Conjugation type the user last asked for. It is set before each load so that
        /// SetConjugations can tell whether its result is still wanted, and it is saved as an int
        /// under "conjType".
        /// </summary>
        private SanConjugationTypeLatin loadedConjType;
        /// <summary>
        /// Verb class parsed from the "group" extra in OnCreate. TryParse overwrites the -1 with 0
        /// when the extra is missing or not a number, as it always is on the noun path.
        /// </summary>
        private int Group = -1;
        /// <summary>
        /// The type picker, kept so that opening a second picker or destroying the activity can
        /// dismiss it.
        /// </summary>
        private Dialog dialog;
        /// <summary>
        /// Headword after pronoun folding in OnCreate; it is used as the word in the share link.
        /// </summary>
        private string WordName;
        /// <summary>
        /// Set while a dynamic link request is pending, so repeated taps start no second request;
        /// OnComplete clears it.
        /// </summary>
        private bool openingLink;
        /// <summary>
        /// Model form of the loaded conjugation, built by GetSimpleConjugations. It feeds the link
        /// description and is saved as JSON.
        /// </summary>
        public IxvaLia.Core.Models.SimpleConjugations SimpleConjugations { get; private set; }


        /// <summary>
        /// Loaded data; each list is saved to the bundle as JSON when it is non-empty and is
        /// restored in OnCreate.
        /// </summary>
        public ObservableCollection<DeclDevaList> Declensions { get; private set; }
        /// <summary>
        /// One inner list per tense, holding that tense's rows for the selected class.
        /// </summary>
        public List<List<ConjDevaList>> Conjugations { get; private set; }
        /// <summary>
        /// One inner list per participle kind, grouped by its full form name.
        /// </summary>
        public List<List<Participle>> Participles { get; private set; }
        /// <summary>
        /// One inner list per indeclinable form.
        /// </summary>
        public List<List<IndeclinableDevaList>> Indeclinables { get; private set; }

        /// <summary>
        /// Long gender parsed from the short "gender" extra; the declension share link uses it.
        /// </summary>
        public SanGenderLatin Gender;


        /// <summary>
        /// Picks the layout from the extras and normalizes the word. It then does one of four
        /// things: starts a fresh load when there is no saved state, offers a retry after a
        /// no-connection screen, restarts an unfinished load, or rebuilds the views from the saved
        /// JSON.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Services.Designer.SetTheme(this);

            // "name" is the word, "gender" is a short gender letter for nouns, and "group" is the
            // verb class for verbs.
            string name = Intent.GetStringExtra("name");
            string gender = Intent.GetStringExtra("gender");
            string group = Intent.GetStringExtra("group");

            // A non-empty gender means a noun; otherwise a non-empty group means a verb. With
            // neither extra no layout is set, so the view lookups below find nothing.
            if (!string.IsNullOrEmpty(gender))
            {
                SetContentView(Resource.Layout.page_conjugation_noun);
                listViewDeclensions = FindViewById<ListView>(Resource.Id.listview_declension_activity);
            }
            else if (!string.IsNullOrEmpty(group))
            {
                SetContentView(Resource.Layout.page_conjugation);
            }
            int.TryParse(group, out Group);

            // SetLoadLineStyle restyles this bar, but only for the light theme.
            loadbar = FindViewById<View>(Resource.Id.load_bar);
            SetLoadLineStyle();

            CreateActionBar(this);
            // Nouns get only the link item; verbs also get the type picker.
            SanMenu menu;
            if (!string.IsNullOrEmpty(gender))
            {
                menu = GetMenu(showFirst: true, showSecond: false);
            }
            else
            {
                menu = GetMenu(showFirst: true, showSecond: true);
            }
            CreateContextMenu(menu);

            // Folds alternate spellings and inflected forms of certain pronouns into a single
            // stem, so that the title, the link and the lookups agree. LoadDeclension later turns
            // the stem back into a gender-specific form for the service.
            if (!string.IsNullOrEmpty(gender))
            {
                if (name.Equals("अहम्") || name.Equals("अहं") ||
                    name.Equals("मद्") || name.Equals("मत्") ||
                    name.Equals("अस्मद्") || name.Equals("अस्मत्"))
                {
                    // For the "मद्" and "त्वद्" stems the gender is replaced with "a". The title
                    // shows that letter, and LoadDeclension receives it.
                    name = "मद्";
                    gender = "a";
                }
                else if (name.Equals("त्वम्") || name.Equals("त्वं") ||
                    name.Equals("त्वद्") || name.Equals("त्वत्") ||
                    name.Equals("युष्मद्") || name.Equals("युष्मत्"))
                {
                    name = "त्वद्";
                    gender = "a";
                }
                else if (name.Equals("सः") || name.Equals("तद्") || name.Equals("तत्") || name.Equals("सा"))
                {
                    // The gender is kept here. For example, "सा" with gender f becomes "तद्", and
                    // LoadDeclension turns it back into "सा".
                    name = "तद्";
                }
                else if (name.Equals("एषः") || name.Equals("एषा") || name.Equals("एतत्"))
                {
                    name = "एतद्";
                }
                else if (name.Equals("अयम्") || name.Equals("इयम्"))
                {
                    name = "इदम्";
                }
                else if (name.Equals("असौ"))
                {
                    name = "अदस्";
                }
                else if (name.Equals("कः") || name.Equals("का") || name.Equals("क"))
                {
                    name = "किम्";
                }
                else if (name.Equals("यः") || name.Equals("या"))
                {
                    name = "यद्";
                }
                else if (name.Equals("अन्यत्") || name.Equals("अन्य") || name.Equals("अन्यः") || name.Equals("अन्या"))
                {
                    name = "अन्यद्";
                }
                else if (name.Length > 3 && name.Substring(name.Length - 4, 4).Equals("न्त्"))
                {
                    name = name.Remove(name.Length - 4, 2);
                }
                else if (gender.Equals("f"))
                {
                    name = TextService.GetFeminineForm(name);
                }
                WordName = name;
                // If the gender letter is not a member of SanGenderLatinShort, Enum.Parse throws
                // and the exception is ignored, so Gender keeps its previous value.
                try
                {
                    Gender = ToLongGender((SanGenderLatinShort)Enum.Parse(typeof(SanGenderLatinShort), gender));
                }
                catch (Exception e) { }
                // The title shows the word in Devanagari or in transcription, per the script
                // setting, for example "<word>  ◦  m  ◦  <app name>".
                string derivedWord = Core.Settings.PreferableScript == SanskritScript.Devanagari ? name : TextServices.ToTranscription(name);
                ActionBar.Title = $"{derivedWord}  ◦  {gender}  ◦  {Resources.GetString(Resource.String.app_name)}";

                // With no saved state this is a first start, so the load begins at once.
                if (savedInstanceState == null)
                {
                    LoadDeclension(name, gender);
                }
                else
                {
                    // When ShownNoConnection is set, the no-connection view is put back with a
                    // retry action instead of restoring data.
                    if (ShownNoConnection)
                    {
                        // The retry action reloads with the folded name and gender.
                        AddNoConnectionView(() => LoadDeclension(name, gender));
                    }
                    else
                    {
                        // An unfinished load is restarted; a finished one is rebuilt from the
                        // saved JSON.
                        isLoaded = savedInstanceState.GetBoolean("isLoaded");
                        if (!isLoaded)
                        {
                            LoadDeclension(name, gender);
                        }
                        else
                        {
                            // Restoring view
                            string declensionsJson = savedInstanceState.GetString("declensions");
                            // The "declensions" key is written only for a non-empty list. After a
                            // finished load with no results the key is missing, so the no-results
                            // text is shown again.
                            if (!string.IsNullOrWhiteSpace(declensionsJson))
                            {
                                ObservableCollection<DeclDevaList> declensions =
                                    JsonConvert.DeserializeObject<ObservableCollection<DeclDevaList>>(declensionsJson);
                                Declensions = declensions;
                                RelativeLayout mainLayout = FindViewById<RelativeLayout>(Resource.Id.main_layout_activity);
                                // The adapter receives the main layout's horizontal padding, built
                                // the same way as in LoadDeclension.
                                int paddings = mainLayout.PaddingLeft + mainLayout.PaddingRight;
                                DeclensionAdapter declensionAdapter = new DeclensionAdapter(this, declensions, paddings);
                                listViewDeclensions.Adapter = declensionAdapter;
                            }
                            else
                            {
                                // No saved list means the earlier load found nothing.
                                FindViewById<TextView>(Resource.Id.no_results).Visibility = ViewStates.Visible;
                            }
                        }
                    }
                }
            }
            else
            {
                // On the verb path the name is kept as given, and the title shows the class, e.g.
                // "cl.10".
                WordName = name;
                string derivedWord = Core.Settings.PreferableScript == SanskritScript.Devanagari ? name : TextServices.ToTranscription(name);
                ActionBar.Title = $"{derivedWord}  ◦  cl.{group}  ◦  {Resources.GetString(Resource.String.app_name)}";
                // A fresh token cancels any earlier one. It guards both a new load and the
                // rendering of restored data.
                CancellationToken ct = GetNewCancellationToken();
                if (savedInstanceState == null)
                {
                    // A conjugation link may name the type; without one it stays the first.
                    Enum.TryParse(Intent.GetStringExtra("type"), out loadedConjType);
                    // LoadConjugation runs on a worker task and posts its view changes to the UI
                    // thread.
                    Task.Run(() => LoadConjugation(name, group, loadedConjType, ct));
                }
                else
                {
                    isLoaded = savedInstanceState.GetBoolean("isLoaded");
                    // The saved type comes back as an int; a missing key gives 0.
                    loadedConjType = (SanConjugationTypeLatin)savedInstanceState.GetInt("conjType", 0);
                    // Restore dialog
                    if (savedInstanceState.GetBoolean("dialogShown", false))
                    {
                        // Reopens the picker if it was showing when state was saved; the old
                        // dialog was dismissed in OnDestroy.
                        ShowConjugationSubMenu();
                    }

                    if (ShownNoConnection)
                    {
                        // The retry starts the load on a worker task with the same token.
                        AddNoConnectionView(() => Task.Run(() => LoadConjugation(name, group, loadedConjType, ct)));
                    }
                    else
                    {

                        // Restoring view
                        if (!isLoaded)
                        {
                            // The return skips the no-results line below while the load runs.
                            Task.Run(() => LoadConjugation(name, group, loadedConjType, ct));
                            return;
                        }
                        else
                        {
                            // These four keys mirror the ones written in OnSaveInstanceState.
                            string conjugationsJson = savedInstanceState.GetString("conjugations");
                            string participlesJson = savedInstanceState.GetString("participles");
                            string indeclinablesJson = savedInstanceState.GetString("indeclinables");
                            string simpleConjugationsJson = savedInstanceState.GetString("simpleConjugations");
                            // Each key exists only if its list was non-empty when saved; a missing
                            // key leaves its property null.
                            if (!string.IsNullOrWhiteSpace(conjugationsJson))
                            {
                                Conjugations =
                                    JsonConvert.DeserializeObject<List<List<ConjDevaList>>>(conjugationsJson);
                            }
                            if (!string.IsNullOrWhiteSpace(participlesJson))
                            {
                                Participles =
                                    JsonConvert.DeserializeObject<List<List<Participle>>>(participlesJson);
                            }
                            if (!string.IsNullOrWhiteSpace(indeclinablesJson))
                            {
                                Indeclinables =
                                    JsonConvert.DeserializeObject<List<List<IndeclinableDevaList>>>(indeclinablesJson);
                            }
                            if (!string.IsNullOrEmpty(simpleConjugationsJson))
                            {
                                SimpleConjugations =
                                    JsonConvert.DeserializeObject<Core.Models.SimpleConjugations>(simpleConjugationsJson);
                            }

                            // Rendering from saved data needs at least the conjugation tables;
                            // without them the code falls through to the no-results text.
                            if (Conjugations != null)
                            {
                                // Restored data is rendered directly on the UI thread, with no
                                // network call.
                                SetConjugations(Conjugations, Participles, Indeclinables, loadedConjType, ct);
                                return;
                            }
                        }
                        // Reached when the saved conjugation tables are missing.
                        FindViewById<TextView>(Resource.Id.no_results).Visibility = ViewStates.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Cancels the current token source, if there is one, and installs a new one, so only the
        /// most recent load holds an uncancelled token.
        /// </summary>
        private CancellationToken GetNewCancellationToken()
        {
            if (cts != null)
            {
                cts.Cancel();
            }
            cts = new CancellationTokenSource();
            return cts.Token;
        }

        /// <summary>
        /// Cancels a pending conjugation load, so it stops before publishing or rendering once the
        /// page is left.
        /// </summary>
        public override void OnBackPressed()
        {
            if (cts != null)
            {
                cts.Cancel();
            }
            base.OnBackPressed();
        }

        /// <summary>
        /// Builds the action bar menu. The picker item with the sort icon goes in FirstItem and is
        /// added only when showSecond is true. SecondItem, the share link, is always present.
        /// </summary>
        private SanMenu GetMenu(bool showFirst, bool showSecond)
        {
            SanMenu menu = new SanMenu();
            if (showSecond)
            {
                menu.FirstItem = new MenuItem()
                {
                    Icon = Core.Settings.Theme == SanTheme.Light ? Resource.Drawable.sort : Resource.Drawable.sort_dark,
                };
                // Opens the type picker.
                menu.FirstItem.MenuItemClicked += (s, e) => ShowConjugationSubMenu();
            }
            menu.SecondItem = new MenuItem()
            {
                Icon = Services.Designer.Theme.LinkIcon,
            };
            // Requests a share link.
            menu.SecondItem.MenuItemClicked += (s, e) => OnLinkClick();
            return menu;
        }

        /// <summary>
        /// Picker for the four conjugation types (normal, causative, desiderative, intensive). Any
        /// dialog already open is dismissed first, so there is only one at a time.
        /// </summary>
        private void ShowConjugationSubMenu()
        {
            if (dialog != null)
            {
                // Dismissing the old dialog first keeps a single picker; the field then points to
                // the new one.
                dialog.Dismiss();
            }
            dialog = new Dialog(this);
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            View view = LayoutInflater.Inflate(Resource.Layout.template_list_conjugations_bottom, null);
            var buttonFirstClass = view.FindViewById<Button>(Resource.Id.item_conjugation_1);
            var buttonSecondClass = view.FindViewById<Button>(Resource.Id.item_conjugation_2);
            var buttonThirdClass = view.FindViewById<Button>(Resource.Id.item_conjugation_3);
            var buttonFourthClass = view.FindViewById<Button>(Resource.Id.item_conjugation_4);
            // All four buttons get the width of the third button's label plus half, so the buttons
            // are even. For example, a 120 px label gives 180 px.
            Rect bounds = new Rect();
            TextPaint textPaint = buttonThirdClass.Paint;
            String text = buttonThirdClass.Text;
            textPaint.GetTextBounds(text, 0, text.Length, bounds);
            int buttonWidth = (int)(bounds.Width() * 1.5);
            buttonFirstClass.SetWidth(buttonWidth);
            buttonSecondClass.SetWidth(buttonWidth);
            buttonThirdClass.SetWidth(buttonWidth);
            buttonFourthClass.SetWidth(buttonWidth);

            // The button for the currently loaded type is disabled.
            EnableConjugationButtons(buttonFirstClass, buttonSecondClass, buttonThirdClass, buttonFourthClass, loadedConjType);

            // Word and class are read again from the intent extras, so the reload uses the values
            // the page was opened with, not the folded WordName.
            string name = Intent.GetStringExtra("name");
            string group = Intent.GetStringExtra("group");
            // Each button sets loadedConjType before starting its load, so SetConjugations
            // attaches only this run's views. It also takes a new token, which cancels any run
            // still in flight, and clears isLoaded so that a rotation during the load restarts it.
            buttonFirstClass.Click += (s, e) =>
            {
                ShownNoConnection = false;
                loadedConjType = SanConjugationTypeLatin.Normal;
                isLoaded = false;
                CancellationToken ct = GetNewCancellationToken();
                Task.Run(() => LoadConjugation(name, group, SanConjugationTypeLatin.Normal, ct));
                // Hide and then Dismiss close the picker once the load has been started.
                dialog.Hide();
                dialog.Dismiss();
            };
            buttonSecondClass.Click += (s, e) =>
            {
                ShownNoConnection = false;
                loadedConjType = SanConjugationTypeLatin.Causative;
                isLoaded = false;
                CancellationToken ct = GetNewCancellationToken();
                Task.Run(() => LoadConjugation(name, group, SanConjugationTypeLatin.Causative, ct));
                dialog.Hide();
                dialog.Dismiss();
            };
            buttonThirdClass.Click += (s, e) =>
            {
                ShownNoConnection = false;
                loadedConjType = SanConjugationTypeLatin.Desiderative;
                isLoaded = false;
                CancellationToken ct = GetNewCancellationToken();
                Task.Run(() => LoadConjugation(name, group, SanConjugationTypeLatin.Desiderative, ct));
                dialog.Hide();
                dialog.Dismiss();
            };
            buttonFourthClass.Click += (s, e) =>
            {
                ShownNoConnection = false;
                loadedConjType = SanConjugationTypeLatin.Intensive;
                isLoaded = false;
                CancellationToken ct = GetNewCancellationToken();
                Task.Run(() => LoadConjugation(name, group, SanConjugationTypeLatin.Intensive, ct));
                dialog.Hide();
                dialog.Dismiss();
            };

            dialog.SetContentView(view);
            dialog.Show();
        }

        /// <summary>
        /// Disables the button whose position equals the type's numeric value plus one and enables
        /// the rest; for example, value 1 disables btn2. The buttons are in the same order in which
        /// the click handlers assign Normal, Causative, Desiderative and Intensive.
        /// </summary>
        private void EnableConjugationButtons(Button btn1, Button btn2, Button btn3, Button btn4, SanConjugationTypeLatin conjType)
        {
            int conjTypeInt = (int)conjType + 1;
            btn1.Enabled = conjTypeInt == 1 ? false : true;
            btn2.Enabled = conjTypeInt == 2 ? false : true;
            btn3.Enabled = conjTypeInt == 3 ? false : true;
            btn4.Enabled = conjTypeInt == 4 ? false : true;
        }

        private void ExportDataToPdf()
        {
            ShowToast("We\'re working on this...");
        }

        /// <summary>
        /// Hides any toast so it does not stay on screen after the page leaves the foreground.
        /// </summary>
        protected override void OnPause()
        {
            HideToast();
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            // The picker is rebuilt from the saved state, so this window must not outlive the activity.
            if (dialog != null)
            {
                dialog.Dismiss();
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Serializes each loaded list to JSON only when it is non-empty, so OnCreate can treat a
        /// missing key as no data. It also saves the conjugation type, the load flags and whether
        /// the picker was open.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            if (Declensions != null && Declensions.Count > 0)
            {
                string declensionsJson = JsonConvert.SerializeObject(Declensions);
                outState.PutString("declensions", declensionsJson);
            }

            if (Conjugations != null && Conjugations.Count() > 0)
            {
                string conjugationJson = JsonConvert.SerializeObject(Conjugations);
                outState.PutString("conjugations", conjugationJson);
            }
            if (Participles != null && Participles.Count() > 0)
            {
                string participlesJson = JsonConvert.SerializeObject(Participles);
                outState.PutString("participles", participlesJson);
            }
            if (Indeclinables != null && Indeclinables.Count() > 0)
            {
                string indeclinablesJson = JsonConvert.SerializeObject(Indeclinables);
                outState.PutString("indeclinables", indeclinablesJson);
            }
            // Always saved, so the type survives even when no data was loaded.
            outState.PutInt("conjType", (int)loadedConjType);

            if (SimpleConjugations != null)
            {
                string simpleConjugationsJson = JsonConvert.SerializeObject(SimpleConjugations);
                outState.PutString("simpleConjugations", simpleConjugationsJson);
            }

            outState.PutBoolean("isLoaded", isLoaded);
            outState.PutBoolean("shownNoConnection", ShownNoConnection);

            // Saving dialog
            if (dialog != null && dialog.IsShowing)
            {
                // A dialog cannot survive recreation, so only the fact that it was open is
                // recorded; OnCreate reopens it.
                outState.PutBoolean("dialogShown", true);
            }
            base.OnSaveInstanceState(outState);
        }


        /// <summary>
        /// Called on the UI thread, so after each await it resumes there and updates views
        /// directly. It maps the stem to the headword the service expects and queries WordsService.
        /// A feminine word with no result is retried in its feminine form, and if that also fails
        /// the local Panini generator is used. Lost-connection exceptions show the retry view.
        /// </summary>
        private async void LoadDeclension(string name, string gender)
        {

            // The finally block clears this on every path, including the early returns.
            IsLoading = true;
            WordsService wordService = new WordsService();
            try
            {
                // Reverses the folding in OnCreate: each stem becomes the gender-specific form
                // that is looked up. For a neuter or other gender, names not handled below stay as
                // the stem; for example, "तद्" with gender n is queried as "तद्". "मद्" is mapped
                // whatever the gender.
                if (name.Equals("मद्"))
                {
                    name = "अहम्";
                }
                if (name.Equals("तद्") && gender.Equals("m"))
                {
                    name = "स";
                }
                else if (name.Equals("तद्") && gender.Equals("f"))
                {
                    name = "सा";
                }
                else if (name.Equals("एतद्"))
                {
                    // These inner checks are separate ifs, but the gender can match only one of
                    // them.
                    if (gender.Equals("m"))
                    {
                        name = "एष";
                    }
                    if (gender.Equals("f"))
                    {
                        name = "एषा";
                    }
                }
                else if (name.Equals("इदम्"))
                {
                    if (gender.Equals("m"))
                    {
                        name = "अयम्";
                    }
                    if (gender.Equals("f"))
                    {
                        name = "इयम्";
                    }
                }
                else if (name.Equals("अदस्") && (gender.Equals("m") || gender.Equals("f")))
                {
                    name = "असौ";
                }
                else if (name.Equals("किम्"))
                {
                    if (gender.Equals("m"))
                    {
                        name = "क";
                    }
                    if (gender.Equals("f"))
                    {
                        name = "का";
                    }
                }
                else if (name.Equals("यद्"))
                {
                    if (gender.Equals("m"))
                    {
                        name = "य";
                    }
                    if (gender.Equals("f"))
                    {
                        name = "या";
                    }
                }
                else if (name.Equals("अन्यद्"))
                {
                    if (gender.Equals("m"))
                    {
                        name = "अन्य";
                    }
                    if (gender.Equals("f"))
                    {
                        name = "अन्या";
                    }
                }

                // Offline: the retry view calls this method again with the name already mapped.
                if (!wordService.IsConnected)
                {
                    AddNoConnectionView(() => LoadDeclension(name, gender));
                    return;
                }

                // Looks up the mapped headword on the network for the given gender letter.
                Declension declensions = await wordService.GetDeclension(name, gender);
                // A feminine word that does not end in the virama and got nothing back is tried
                // once more in its feminine form. The title is updated to that form. This is
                // skipped when the feminine form is empty or unchanged.
                if (gender.Equals("f") && name.Length > 0 && 
                    !name.Last().Equals('्') && 
                    (declensions == null || declensions.DeclDevaList == null || declensions.DeclDevaList.Count == 0))
                {
                    string feminineForm = TextService.GetFeminineForm(name);
                    if (feminineForm.Length > 0 && !feminineForm.Equals(name))
                    {
                        ActionBar.Title = $"{feminineForm}  ◦  {gender}  ◦  {Resources.GetString(Resource.String.app_name)}";
                        declensions = await wordService.GetDeclension(feminineForm, gender);
                    }
                }
                // If there is still nothing, the table is generated locally, and the toast tells
                // the user it was generated rather than fetched.
                if (declensions == null || declensions.DeclDevaList == null || declensions.DeclDevaList.Count == 0)
                {
                    declensions = new Panini().GetDeclensions(name, gender);
                    if (declensions.DeclDevaList != null && declensions.DeclDevaList.Count > 0)
                    {
                        ShowToast($"Formed by {Resources.GetString(Resource.String.app_name)}");
                    }
                }

                // Both outcomes set isLoaded, so a recreation does not query again.
                if (declensions != null && declensions.DeclDevaList != null && declensions.DeclDevaList.Count > 0)
                {
                    RelativeLayout mainLayout = FindViewById<RelativeLayout>(Resource.Id.main_layout_activity);
                    int paddings = mainLayout.PaddingLeft + mainLayout.PaddingRight;
                    // Declensions is assigned after the adapter is bound, so OnSaveInstanceState
                    // can save the list and OnLinkClick can describe it.
                    DeclensionAdapter declensionAdapter = new DeclensionAdapter(this, declensions.DeclDevaList, paddings);
                    listViewDeclensions.Adapter = declensionAdapter;
                    Declensions = declensions.DeclDevaList;
                    isLoaded = true;
                }
                else
                {
                    isLoaded = true;
                    FindViewById<TextView>(Resource.Id.no_results).Visibility = ViewStates.Visible;
                    return;
                }
                // The event is tracked only when a table was shown, because the empty branch
                // returns first.
                EventAnalyst.TrackEvent(SanEvents.DeclensionsLoadComplete);
            }
            catch (Java.Net.UnknownHostException e)
            {
                // Host lookup and connection failures show the retry view. Any other error shows
                // the no-results text and is reported to the error tracker.
                AddNoConnectionView(() => LoadDeclension(name, gender));
            }
            catch (Java.Net.ConnectException e)
            {
                AddNoConnectionView(() => LoadDeclension(name, gender));
            }
            catch (Exception e)
            {
                FindViewById<TextView>(Resource.Id.no_results).Visibility = ViewStates.Visible;
                Services.NotUsed.EventAnalyst.TrackError(e);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Runs on a worker task started by Task.Run, so every view change goes through
        /// RunOnUiThread. It fetches all conjugations of the verb for one type and keeps the first
        /// list that has the requested class. That list is grouped into tenses, participles and
        /// indeclinables, which are stored and rendered. The token is checked after the network
        /// call and again before publishing, so a cancelled run leaves the properties untouched.
        /// </summary>
        private async Task LoadConjugation(string name, string group, SanConjugationTypeLatin conjType, CancellationToken cancellationToken)
        {
            // A cancelled token raises OperationCanceledException, which the first catch swallows
            // without any change to the page.
            try
            {
                IsLoading = true;

                // Clears the no-results text and the tables of the previous render, which carry
                // the rootLinearLayout id, before the new data arrives.
                RunOnUiThread(() =>
                {
                    FindViewById<TextView>(Resource.Id.no_results).Visibility = ViewStates.Gone;
                    LinearLayout mainLayout = FindViewById<LinearLayout>(Resource.Id.rootLinearLayout);
                    if (mainLayout != null)
                    {
                        mainLayout.RemoveAllViews();
                    }
                });

                // Each load creates a new service instance; IsConnected is checked before any
                // request.
                WordsService wordService = new WordsService();
                // Offline: the retry action clears isLoaded and starts the same load again with
                // the same token.
                if (!wordService.IsConnected)
                {
                    AddNoConnectionView(() =>
                    {
                        isLoaded = false;
                        Task.Run(() => LoadConjugation(name, group, conjType, cancellationToken));
                    });
                    // isLoaded is also cleared here, so a recreation before the retry starts the
                    // load again.
                    isLoaded = false;
                    return;
                }

                // The name is converted by TextService.ToProperVerbForm before the lookup, and the
                // token is passed to the request.
                ObservableCollection<ConjugationList> conjugations =
                    await wordService.GetCompleteConjugation(TextService.ToProperVerbForm(name), group, conjType, cancellationToken);
                // A newer choice cancels this run; its result is then dropped, not stored.
                cancellationToken.ThrowIfCancellationRequested();
                // Built from the Group field parsed in OnCreate and the raw name, before the empty
                // check. It is null when no list contains that class.
                SimpleConjugations = GetSimpleConjugations(conjugations, name, Group);

                // No data for this type: show the no-results text, clear the stored lists and mark
                // the load finished.
                if (conjugations == null || conjugations.Count == 0)
                {
                    RunOnUiThread(() => FindViewById<TextView>(Resource.Id.no_results).Visibility = ViewStates.Visible);
                    Conjugations = null;
                    Participles = null;
                    Declensions = null;
                    isLoaded = true;
                    IsLoading = false;
                    return;
                }

                // A group that is not a number makes int.Parse throw, and the general catch turns
                // that into the no-results text.
                int groupNumber = int.Parse(group);
                // Data exists, but not for this class. The lists are cleared and a toast names the
                // classes that do exist; for example, classes 1 and 4 give "Conjugations available
                // for class 1, 4".
                if (!conjugations.Any(i => i.ConjDevaList.Any(j => j.Clas.Equals(groupNumber))))
                {
                    Conjugations = null;
                    Participles = null;
                    Declensions = null;
                    isLoaded = true;
                    RunOnUiThread(() =>
                    {
                        FindViewById<TextView>(Resource.Id.no_results).Visibility = ViewStates.Visible;
                        // The distinct classes, in the order they first appear across all lists.
                        List<int> groupList = conjugations.SelectMany(i => i.ConjDevaList).Select(i => i.Clas).Distinct().ToList();
                        if (groupList.Count > 0)
                        {
                            string msg = "Conjugations available for class";
                            for (int i = 0; i < groupList.Count; i++)
                            {
                                if (i > 0)
                                {
                                    msg += ",";
                                }
                                msg += " " + groupList[i];
                            }
                            ShowToast(msg);
                        }
                    });
                }
                else
                {
                    // Only the first list that contains the class is used. Its rows are
                    // deduplicated with ConjugationComparer, filtered to the class and grouped by
                    // tense in first-seen order.
                    ConjugationList conjugation =
                        conjugations.FirstOrDefault(i => i.ConjDevaList.Any(j => j.Clas.Equals(groupNumber)));
                    var tempConjugation =
                        conjugation.ConjDevaList.Distinct(new ConjugationComparer());
                    List<List<ConjDevaList>> groupedConjugation =
                        tempConjugation.Where(i => i.Clas.Equals(groupNumber)).GroupBy(i => i.Tense)
                        .Select(i => i.ToList()).ToList();
                    // Participles and indeclinables are filtered to the class and grouped by their
                    // full form name, so each group becomes one titled block in SetConjugations.
                    List<List<Participle>> participles =
                        conjugation.Participles.Where(i => i.Group.Equals(groupNumber))
                        .GroupBy(i => TextService.GetFullVerbFormName(i.ParticipleName)).Select(i => i.ToList()).ToList();
                    List<List<IndeclinableDevaList>> indeclinables =
                        conjugation.IndeclinableDevaList.Where(i => i.Clas.Equals(groupNumber))
                        .GroupBy(i => TextService.GetIndeclVerbFormLatin(i.Form)).Select(i => i.ToList()).ToList();

                    // Last cancellation check before the results become visible to
                    // OnSaveInstanceState and OnLinkClick.
                    cancellationToken.ThrowIfCancellationRequested();
                    // The fields are set before rendering, so saving state during the render keeps
                    // the data.
                    Conjugations = groupedConjugation;
                    Participles = participles;
                    Indeclinables = indeclinables;
                    isLoaded = true;

                    RunOnUiThread(() => { SetConjugations(groupedConjugation, participles, indeclinables, conjType, cancellationToken); });
                }
                IsLoading = false;
            }
            catch (System.OperationCanceledException) { }
            catch (Java.Net.UnknownHostException e)
            {
                // Unknown host, refused connection and socket errors each offer a retry that
                // clears isLoaded and restarts this load with the same token.
                AddNoConnectionView(() =>
                {
                    isLoaded = false;
                    Task.Run(() => LoadConjugation(name, group, conjType, cancellationToken));
                });
            }
            catch (Java.Net.ConnectException e)
            {
                AddNoConnectionView(() =>
                {
                    isLoaded = false;
                    Task.Run(() => LoadConjugation(name, group, conjType, cancellationToken));
                });
            }
            catch (Java.Net.SocketException e)
            {
                AddNoConnectionView(() =>
                {
                    isLoaded = false;
                    Task.Run(() => LoadConjugation(name, group, conjType, cancellationToken));
                });
            }
            catch (Exception e)
            {
                // Any other failure shows the no-results text.
                RunOnUiThread(() => FindViewById<TextView>(Resource.Id.no_results).Visibility = ViewStates.Visible);
                IsLoading = false;
            }
        }

        /// <summary>
        /// Builds a vertical list of views: a type heading, one swipeable card per tense with up to
        /// three voice tables, then participle and indeclinable blocks whose words are tappable
        /// links. The new list replaces the scroll view's content only if the requested type is
        /// still the loaded one, so a late result from an older choice is discarded.
        /// </summary>
        private void SetConjugations(List<List<ConjDevaList>> conjugations, List<List<Participle>> participles,
            List<List<IndeclinableDevaList>> indeclinables, SanConjugationTypeLatin conjType, CancellationToken token)
        {
            // If the token is already cancelled, nothing is built.
            if (token.IsCancellationRequested)
            {
                return;
            }

            // The screen size decides between portrait and landscape.
            DisplayMetrics metrics = new DisplayMetrics();
            WindowManager.DefaultDisplay.GetMetrics(metrics);
            int width = metrics.WidthPixels;
            int height = metrics.HeightPixels;

            // Portrait screens use 14 and 18 sp, landscape screens 18 and 22 sp; the type heading
            // adds 4 to the larger size.
            int conjSmallFontSize = height > width ? 14 : 18;
            int conjBigFontSize = height > width ? 18 : 22;

            ScrollView scrlViewMain = FindViewById<ScrollView>(Resource.Id.scrlViewMain);
            LinearLayout scrlLists = new LinearLayout(this);
            var listTablesParam = new LinearLayout.LayoutParams(
                ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            // Bottom padding of 15 dp, converted to pixels with the display density.
            scrlLists.SetPadding(0, 0, 0, (int)(15 * metrics.Density));
            scrlLists.LayoutParameters = listTablesParam;
            scrlLists.Orientation = Orientation.Vertical;
            // This id lets the next LoadConjugation find and clear the list.
            scrlLists.Id = Resource.Id.rootLinearLayout;

            // When the caller is already on the UI thread, RunOnUiThread runs this at once, so the
            // old content is gone before the new list is added.
            RunOnUiThread(() => { scrlViewMain.RemoveAllViews(); });

            RelativeLayout mainLayout = FindViewById<RelativeLayout>(Resource.Id.main_layout_activity);
            // Usable width; the first table column is set to a quarter of it below.
            int contentWidth = Resources.DisplayMetrics.WidthPixels - mainLayout.PaddingLeft - mainLayout.PaddingRight;
            TextView textTense = new TextView(this);
            textTense.SetTextColor(Services.Designer.Theme.ConjugationTypeColor);
            textTense.SetTextSize(ComplexUnitType.Sp, conjBigFontSize + 4);
            textTense.LayoutParameters = new LinearLayout.LayoutParams(
                ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            textTense.Gravity = GravityFlags.Center;
            // The heading shows loadedConjType, underlined, either in Devanagari or as the enum
            // name, per the grammar script.
            SpannableString content = null;
            if (Core.Settings.GrammarScript == SanskritScript.Devanagari)
            {
                content = new SpannableString(TextService.GetDevaConjugationType(loadedConjType));
            }
            else
            {
                content = new SpannableString(loadedConjType.ToString());
            }
            content.SetSpan(new UnderlineSpan(), 0, content.Length(), SpanTypes.ExclusiveExclusive);
            textTense.SetText(content, TextView.BufferType.Spannable);
            textTense.SetPadding(0, 20, 0, 10);
            scrlLists.AddView(textTense);

            if (conjugations != null)
            {
                foreach (List<ConjDevaList> conjugation in conjugations)
                {
                    // One card per tense. Its title is the tense of the first row, in Devanagari
                    // or in Latin per the grammar script.
                    View view = LayoutInflater.Inflate(Resource.Layout.template_item_conjugation, null, false);
                    TextView title = view.FindViewById<TextView>(Resource.Id.title);
                    title.Text = Core.Settings.GrammarScript == SanskritScript.Devanagari ?
                        conjugation.First().Tense :
                        TextService.GetTenseLatin(conjugation.First().Tense);
                    HorizontalScrollView hs = view.FindViewById<HorizontalScrollView>(Resource.Id.scrlViewMain);
                    PageIndicator pageIndicator = view.FindViewById<PageIndicator>(Resource.Id.pageIndicatorView);
                    // Swiping the horizontal scroll updates the page indicator through the
                    // listener's PageChanged event.
                    PageViewListener pageViewListener = new PageViewListener();
                    pageViewListener.PageChanged += (s, i) => { pageIndicator.ActivePage = i; };
                    hs.SetOnTouchListener(pageViewListener);
                    LinearLayout linearLayout = view.FindViewById<LinearLayout>(Resource.Id.conjugationsPerspectives);

                    // n picks one of the three voice tables in the card template. A voice with no
                    // rows has its table removed, so the page count below is the number of tables
                    // that remain.
                    for (int n = 0; n < 3; n++)
                    {
                        View viewVoiceTemplate = null;
                        string voice = "";
                        switch (n)
                        {
                            case 0:
                                viewVoiceTemplate = view.FindViewById<View>(Resource.Id.activeTable);
                                voice = "परस्मैपदे";
                                break;
                            case 1:
                                viewVoiceTemplate = view.FindViewById<View>(Resource.Id.middleTable);
                                voice = "आत्मनेपदे";
                                break;
                            case 2:
                                viewVoiceTemplate = view.FindViewById<View>(Resource.Id.passiveTable);
                                voice = "कर्मणि";
                                break;
                        }
                        ConjDevaList active = null;
                        ConjDevaList middle = null;
                        ConjDevaList passive = null;


                        // A voice absent from this tense loses its table, and the loop moves on to
                        // the next voice.
                        if (!conjugation.Any(i => i.Voice.Equals(voice)))
                        {
                            linearLayout.RemoveView(viewVoiceTemplate);
                            continue;
                        }
                        // active, middle and passive hold this voice's rows whose Person is प्रथम,
                        // मध्यम and उत्तम, labelled Third, Second and First below. First throws if
                        // any of the three persons is missing from a voice that has rows.
                        active = conjugation.First(i => i.Person.Equals("प्रथम") && i.Voice.Equals(voice));
                        middle = conjugation.First(i => i.Person.Equals("मध्यम") && i.Voice.Equals(voice));
                        passive = conjugation.First(i => i.Person.Equals("उत्तम") && i.Voice.Equals(voice));

                        TextView textViewVoice = viewVoiceTemplate.FindViewById<TextView>(Resource.Id.textViewVoice);
                        TextView textViewNumberSingular = viewVoiceTemplate.FindViewById<TextView>(Resource.Id.textViewNumberSingular);
                        TextView textViewNumberDual = viewVoiceTemplate.FindViewById<TextView>(Resource.Id.textViewNumberDual);
                        TextView textViewNumberPlural = viewVoiceTemplate.FindViewById<TextView>(Resource.Id.textViewNumberPlural);
                        TextView textViewNumberCase1 = viewVoiceTemplate.FindViewById<TextView>(Resource.Id.textViewNumberCase1);
                        TextView textViewNumberCase2 = viewVoiceTemplate.FindViewById<TextView>(Resource.Id.textViewNumberCase2);
                        TextView textViewNumberCase3 = viewVoiceTemplate.FindViewById<TextView>(Resource.Id.textViewNumberCase3);
                        TextView textViewActiveSingular = viewVoiceTemplate.FindViewById<TextView>(Resource.Id.textViewActiveSingular);
                        TextView textViewActiveDual = viewVoiceTemplate.FindViewById<TextView>(Resource.Id.textViewActiveDual);
                        TextView textViewActivePlural = viewVoiceTemplate.FindViewById<TextView>(Resource.Id.textViewActivePlural);
                        TextView textViewMiddleSingular = viewVoiceTemplate.FindViewById<TextView>(Resource.Id.textViewMiddleSingular);
                        TextView textViewMiddleDual = viewVoiceTemplate.FindViewById<TextView>(Resource.Id.textViewMiddleDual);
                        TextView textViewMiddlePlural = viewVoiceTemplate.FindViewById<TextView>(Resource.Id.textViewMiddlePlural);
                        TextView textViewPassiveSingular = viewVoiceTemplate.FindViewById<TextView>(Resource.Id.textViewPassiveSingular);
                        TextView textViewPassiveDual = viewVoiceTemplate.FindViewById<TextView>(Resource.Id.textViewPassiveDual);
                        TextView textViewPassivePlural = viewVoiceTemplate.FindViewById<TextView>(Resource.Id.textViewPassivePlural);
                        
                        // Voice, number and person labels follow the grammar script, with the
                        // Devanagari person names shown as Third, Second and First in Latin.
                        textViewVoice.Text = Core.Settings.GrammarScript == SanskritScript.Devanagari ?
                            active.Voice : TextService.GetVoiceLatin(active.Voice);
                        textViewNumberSingular.Text = Core.Settings.GrammarScript == SanskritScript.Devanagari ? "एकवचनम्" : "Singular";
                        textViewNumberDual.Text = Core.Settings.GrammarScript == SanskritScript.Devanagari ? "द्विवचनम्" : "Dual";
                        textViewNumberPlural.Text = Core.Settings.GrammarScript == SanskritScript.Devanagari ? "बहुवचनम्" : "Plural";
                        textViewNumberCase1.Text = Core.Settings.GrammarScript == SanskritScript.Devanagari ? "प्रथम" : "Third";
                        textViewNumberCase2.Text = Core.Settings.GrammarScript == SanskritScript.Devanagari ? "मध्यम" : "Second";
                        textViewNumberCase3.Text = Core.Settings.GrammarScript == SanskritScript.Devanagari ? "उत्तम" : "First";
                        // Each cell joins up to four alternative forms with line breaks, and is
                        // transcribed when the preferred script is not Devanagari.
                        if (Core.Settings.PreferableScript == SanskritScript.Devanagari)
                        {
                            textViewActiveSingular.Text = MadeComplexConjugationForm(active.Singular, active.Singular2, active.Singular3, active.Singular4);
                            textViewActiveDual.Text = MadeComplexConjugationForm(active.Dual, active.Dual2, active.Dual3, active.Dual4);
                            textViewActivePlural.Text = MadeComplexConjugationForm(active.Plural, active.Plural2, active.Plural3, active.Plural4);
                            textViewMiddleSingular.Text = MadeComplexConjugationForm(middle.Singular, middle.Singular2, middle.Singular3, middle.Singular4);
                            textViewMiddleDual.Text = MadeComplexConjugationForm(middle.Dual, middle.Dual2, middle.Dual3, middle.Dual4);
                            textViewMiddlePlural.Text = MadeComplexConjugationForm(middle.Plural, middle.Plural2, middle.Plural3, middle.Plural4);
                            textViewPassiveSingular.Text = MadeComplexConjugationForm(passive.Singular, passive.Singular2, passive.Singular3, passive.Singular4);
                            textViewPassiveDual.Text = MadeComplexConjugationForm(passive.Dual, passive.Dual2, passive.Dual3, passive.Dual4);
                            textViewPassivePlural.Text = MadeComplexConjugationForm(passive.Plural, passive.Plural2, passive.Plural3, passive.Plural4);
                        }
                        else
                        {
                            textViewActiveSingular.Text = TextServices.ToTranscription(MadeComplexConjugationForm(active.Singular, active.Singular2, active.Singular3, active.Singular4));
                            textViewActiveDual.Text = TextServices.ToTranscription(MadeComplexConjugationForm(active.Dual, active.Dual2, active.Dual3, active.Dual4));
                            textViewActivePlural.Text = TextServices.ToTranscription(MadeComplexConjugationForm(active.Plural, active.Plural2, active.Plural3, active.Plural4));
                            textViewMiddleSingular.Text = TextServices.ToTranscription(MadeComplexConjugationForm(middle.Singular, middle.Singular2, middle.Singular3, middle.Singular4));
                            textViewMiddleDual.Text = TextServices.ToTranscription(MadeComplexConjugationForm(middle.Dual, middle.Dual2, middle.Dual3, middle.Dual4));
                            textViewMiddlePlural.Text = TextServices.ToTranscription(MadeComplexConjugationForm(middle.Plural, middle.Plural2, middle.Plural3, middle.Plural4));
                            textViewPassiveSingular.Text = TextServices.ToTranscription(MadeComplexConjugationForm(passive.Singular, passive.Singular2, passive.Singular3, passive.Singular4));
                            textViewPassiveDual.Text = TextServices.ToTranscription(MadeComplexConjugationForm(passive.Dual, passive.Dual2, passive.Dual3, passive.Dual4));
                            textViewPassivePlural.Text = TextServices.ToTranscription(MadeComplexConjugationForm(passive.Plural, passive.Plural2, passive.Plural3, passive.Plural4));
                        }
                        // The tense title uses the large size and every table cell the small one.
                        title.SetTextSize(ComplexUnitType.Sp, conjBigFontSize);
                        textViewVoice.SetTextSize(ComplexUnitType.Sp, conjSmallFontSize);
                        textViewNumberSingular.SetTextSize(ComplexUnitType.Sp, conjSmallFontSize);
                        textViewNumberDual.SetTextSize(ComplexUnitType.Sp, conjSmallFontSize);
                        textViewNumberPlural.SetTextSize(ComplexUnitType.Sp, conjSmallFontSize);
                        textViewNumberCase1.SetTextSize(ComplexUnitType.Sp, conjSmallFontSize);
                        textViewNumberCase2.SetTextSize(ComplexUnitType.Sp, conjSmallFontSize);
                        textViewNumberCase3.SetTextSize(ComplexUnitType.Sp, conjSmallFontSize);
                        textViewActiveSingular.SetTextSize(ComplexUnitType.Sp, conjSmallFontSize);
                        textViewActiveDual.SetTextSize(ComplexUnitType.Sp, conjSmallFontSize);
                        textViewActivePlural.SetTextSize(ComplexUnitType.Sp, conjSmallFontSize);
                        textViewMiddleSingular.SetTextSize(ComplexUnitType.Sp, conjSmallFontSize);
                        textViewMiddleDual.SetTextSize(ComplexUnitType.Sp, conjSmallFontSize);
                        textViewMiddlePlural.SetTextSize(ComplexUnitType.Sp, conjSmallFontSize);
                        textViewPassiveSingular.SetTextSize(ComplexUnitType.Sp, conjSmallFontSize);
                        textViewPassiveDual.SetTextSize(ComplexUnitType.Sp, conjSmallFontSize);
                        textViewPassivePlural.SetTextSize(ComplexUnitType.Sp, conjSmallFontSize);
                        // Only the person label and the first row get an explicit width, a quarter
                        // of the content width. For example, 1080 px with 30 px padding on each
                        // side gives 255 px.
                        textViewNumberCase1.SetWidth(contentWidth / 4);
                        textViewActiveSingular.SetWidth(contentWidth / 4);
                        textViewActiveDual.SetWidth(contentWidth / 4);
                        textViewActivePlural.SetWidth(contentWidth / 4);
                    }
                    // The page count equals the number of voice tables still in the card.
                    int count = linearLayout.ChildCount;
                    pageIndicator.PageCount = count;
                    scrlLists.AddView(view);
                }
            }

            // Participle block: each group becomes a title followed by lines of forms.
            if (participles != null && participles.Count() > 0)
            {
                TextView participlesTitle = new TextView(this);
                participlesTitle.SetTextColor(Resources.GetColor(global::Android.Resource.Color.HoloGreenLight));
                participlesTitle.SetTextSize(ComplexUnitType.Sp, conjBigFontSize);
                participlesTitle.LayoutParameters = new LinearLayout.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                participlesTitle.Gravity = GravityFlags.Center;
                if (Core.Settings.GrammarScript == SanskritScript.Devanagari)
                {
                    participlesTitle.Text = "कृदन्त";
                }
                else
                {
                    participlesTitle.Text = "Participles";
                }
                participlesTitle.SetPadding(0, 20, 0, 0);
                scrlLists.AddView(participlesTitle);

                string name = Intent.GetStringExtra("name");

                foreach (var forms in participles)
                {
                    // The group's name comes from its first form and is translated per the grammar
                    // script.
                    string formName = forms.First().ParticipleName;
                    string formNameTranslated = Core.Settings.GrammarScript == SanskritScript.Latin ?
                        TextService.GetFullVerbFormName(formName) :
                        TextService.GetFullVerbFormNameDeva(formName);
                    // Groups whose name has no translation are skipped.
                    if (string.IsNullOrWhiteSpace(formNameTranslated))
                    {
                        continue;
                    }
                    View view = LayoutInflater.Inflate(Resource.Layout.template_item_participles, null);
                    TextView participleFormTitle = view.FindViewById<TextView>(Resource.Id.participleFormTitle);
                    participleFormTitle.Text = formNameTranslated;
                    // Forms sorted by Noun are cut into chunks of three, and integer division
                    // drops a trailing chunk of one or two, so seven forms give two lines. Inside
                    // a chunk the nouns are ordered by Gender descending and duplicates are
                    // removed.
                    var ordered = forms.OrderBy(i => i.Noun);
                    var list = new List<string[]>();

                    for (int x = 0; x < ordered.Count() / 3; x++)
                    {
                        var arr = ordered.Skip(x * 3).Take(3).OrderByDescending(j => j.Gender).Select(j => j.Noun).Distinct().ToArray();
                        list.Add(arr);
                    }
                    SpannableStringBuilder stringBuilder = new SpannableStringBuilder();
                    foreach (var item in list)
                    {
                        // Each line is a leading space, then the chunk's nouns joined by " | ",
                        // then a space and a newline. The nouns are transcribed when the preferred
                        // script is not Devanagari.
                        string itemSpannable = " ";
                        if (Core.Settings.PreferableScript == SanskritScript.Devanagari)
                        {
                            itemSpannable += string.Join(" | ", item);
                        }
                        else
                        {
                            itemSpannable += TextServices.ToTranscription(string.Join(" | ", item));
                        }
                        itemSpannable += " \n";
                        stringBuilder.Append(itemSpannable);
                    }

                    // Every word becomes a clickable span. Splitting on the separator, the line
                    // break and single spaces leaves only the words, which are then located in the
                    // built text.
                    if (stringBuilder.Length() > 1)
                    {
                        // The end break is invisible, so we want to remove it.
                        stringBuilder.Delete(stringBuilder.Length() - 1, stringBuilder.Length());
                        String text = stringBuilder.ToString();
                        string[] tempList = text.Split(new string[] { " | ", System.Environment.NewLine, " " }, StringSplitOptions.RemoveEmptyEntries);
                        int currentIndex = 0;
                        for (int n = 0; n < tempList.Length; n++)
                        {
                            string item = tempList[n];
                            if (tempList[n].StartsWith(" "))
                            {
                                item = item.Remove(0, 1);
                            }
                            if (item.EndsWith(" "))
                            {
                                item = item.Remove(item.Length - 1, 1);
                            }
                            // The search starts at currentIndex and moves past each match, so
                            // repeated words each get their own span, in order.
                            int startIndex = text.IndexOf(item, currentIndex);
                            // Each span uses the theme's link colour and opens the word when
                            // tapped.
                            CustomClickableSpan tvcs = new CustomClickableSpan(Services.Designer.Theme.BaseFormsLinkColor, item);
                            tvcs.Click += ShowVerbFormTranslation;
                            stringBuilder.SetSpan(tvcs, startIndex, startIndex + item.Length, SpanTypes.ExclusiveExclusive);
                            currentIndex = startIndex + item.Length;
                        }
                    }
                    TextView engWords = view.FindViewById<TextView>(Resource.Id.textviewList);
                    engWords.SetText(stringBuilder, TextView.BufferType.Spannable);
                    // LinkMovementMethod makes the spans respond to taps. A tap selects the span's
                    // text, which ShowVerbFormTranslation then reads.
                    engWords.MovementMethod = new LinkMovementMethod();

                    participleFormTitle.SetTextSize(ComplexUnitType.Sp, conjSmallFontSize);
                    engWords.SetTextSize(ComplexUnitType.Sp, conjSmallFontSize);

                    scrlLists.AddView(view);
                }
            }

            // Indeclinable block: one title per form and one line per distinct word.
            if (indeclinables != null && indeclinables.Count() > 0)
            {
                TextView indeclinablesTitle = new TextView(this);
                indeclinablesTitle.SetTextColor(Resources.GetColor(global::Android.Resource.Color.HoloGreenLight));
                indeclinablesTitle.SetTextSize(ComplexUnitType.Sp, conjBigFontSize);
                indeclinablesTitle.LayoutParameters = new LinearLayout.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                indeclinablesTitle.Gravity = GravityFlags.Center;
                if (Core.Settings.GrammarScript == SanskritScript.Devanagari)
                {
                    indeclinablesTitle.Text = "अव्यय";
                }
                else
                {
                    indeclinablesTitle.Text = "Indeclinables";
                }
                indeclinablesTitle.SetPadding(0, 20, 0, 0);
                scrlLists.AddView(indeclinablesTitle);

                foreach (var forms in indeclinables)
                {
                    View view = LayoutInflater.Inflate(Resource.Layout.template_item_participles, null);
                    TextView participleFormTitle = view.FindViewById<TextView>(Resource.Id.participleFormTitle);
                    // The block title is the indeclinable form, shown as it is in Devanagari or
                    // through GetIndeclVerbFormLatin.
                    string formName = Core.Settings.GrammarScript == SanskritScript.Devanagari ?
                        forms.First().Form :
                        TextService.GetIndeclVerbFormLatin(forms.First().Form);
                        participleFormTitle.Text = formName;
                    SpannableStringBuilder stringBuilder = new SpannableStringBuilder();
                    // Each distinct word becomes its own line.
                    foreach (var item in forms.Select(i => i.Word).Distinct())
                    {
                        string itemSpannable = " ";
                        if (Core.Settings.PreferableScript == SanskritScript.Devanagari)
                        {
                            itemSpannable += item + " \n";
                        }
                        else
                        {
                            itemSpannable += TextServices.ToTranscription(item) + " \n";
                        }
                        stringBuilder.Append(itemSpannable);
                    }
                    if (stringBuilder.Length() > 1)
                    {
                        // The end break is invisible, so we want to remove it.
                        stringBuilder.Delete(stringBuilder.Length() - 1, stringBuilder.Length());
                        string text = stringBuilder.ToString();
                        // After the last newline is removed, every line is a space, the word and a
                        // space. The start index skips the leading space, and the trailing space
                        // is cut from the word, so the span covers only the word.
                        string[] tempList = text.Split(new string[] { System.Environment.NewLine }, StringSplitOptions.None);
                        for (int n = 0; n < tempList.Length; n++)
                        {
                            int startIndex = text.IndexOf(tempList[n]);
                            string item = tempList[n];
                            if (tempList[n].StartsWith(" "))
                            {
                                item = item.Remove(0, 1);
                                startIndex = startIndex + 1;
                            }
                            // A leading ॰ is moved out of the span, and the index is adjusted with
                            // it.
                            if (item.StartsWith("॰"))
                            {
                                item = item.Remove(0, 1);
                                startIndex = startIndex + 1;
                            }
                            if (item.EndsWith(" "))
                            {
                                item = item.Remove(item.Length - 1, 1);
                            }
                            // Same tap handler as the participle links.
                            CustomClickableSpan tvcs = new CustomClickableSpan(Services.Designer.Theme.BaseFormsLinkColor, item);
                            tvcs.Click += ShowVerbFormTranslation;
                            stringBuilder.SetSpan(tvcs, startIndex, startIndex + item.Length, SpanTypes.ExclusiveExclusive);
                        }
                    }

                    TextView engWords = view.FindViewById<TextView>(Resource.Id.textviewList);
                    engWords.SetText(stringBuilder, TextView.BufferType.Spannable);
                    engWords.MovementMethod = new LinkMovementMethod();

                    participleFormTitle.SetTextSize(ComplexUnitType.Sp, conjSmallFontSize);
                    engWords.SetTextSize(ComplexUnitType.Sp, conjSmallFontSize);

                    scrlLists.AddView(view);
                }
            }

            // A run for an older type still finishes building its list, but the list is not
            // attached.
            if (conjType == loadedConjType)
            {
                RunOnUiThread(() => { scrlViewMain.AddView(scrlLists); });
            }
        }

        /// <summary>
        /// Joins up to four alternative forms with line breaks, skipping later forms that are null
        /// or empty; for example, ("a", "b", null, "") gives "a\nb". The first form is always used
        /// as given.
        /// </summary>
        private string MadeComplexConjugationForm(string firstForm, string secondForm, string thirdForm, string fourthForm)
        {
            string text = firstForm;
            if (!string.IsNullOrEmpty(secondForm))
            {
                text += "\n" + secondForm;
            }
            if (!string.IsNullOrEmpty(thirdForm))
            {
                text += "\n" + thirdForm;
            }
            if (!string.IsNullOrEmpty(fourthForm))
            {
                text += "\n" + fourthForm;
            }
            return text;
        }

        /// <summary>
        /// Tap handler for the form links. It reads the TextView's current selection, which the
        /// tapped span set, and converts it back to Devanagari when transcription is shown. It then
        /// opens WordArticlesActivity with the word as "name". A missing or blank selection does
        /// nothing.
        /// </summary>
        private void ShowVerbFormTranslation(View sender)
        {
            var tv = sender as TextView;
            var text = tv.Text;
            if (tv.SelectionStart == -1 || tv.SelectionEnd == -1)
            {
                return;
            }
            // The selection bounds index into the TextView text, so the substring is exactly the
            // tapped span's word.
            string selectedText = text.Substring(tv.SelectionStart, tv.SelectionEnd - tv.SelectionStart);

            if (string.IsNullOrWhiteSpace(selectedText))
                return;

            // Transcribed text is converted back, so the articles page always receives a
            // Devanagari name.
            if (Core.Settings.PreferableScript == SanskritScript.Latin)
            {
                selectedText = TextServices.ToDevanagari(selectedText);
            }

            Intent intent = new Intent(this, typeof(WordArticlesActivity));
            intent.PutExtra("name", selectedText);
            StartActivity(intent);
        }

        /// <summary>
        /// Light theme only: the load bar is placed below the toolbar at full width and the theme's
        /// line height. Its 8 dp top margin and 15 dp side margins are converted to pixels for the
        /// current density.
        /// </summary>
        private void SetLoadLineStyle()
        {
            if (Core.Settings.Theme == SanTheme.Light)
            {
                int height = Services.Designer.Theme.GetLoadLineHeight(this);
                var lineParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, height);
                int marginTopBottom = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 8, Resources.DisplayMetrics);
                int marginLeftRight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 15, Resources.DisplayMetrics);
                lineParams.SetMargins(marginLeftRight, marginTopBottom, marginLeftRight, 0);
                lineParams.AddRule(LayoutRules.Below, Resource.Id.widget_toolbar);
                loadbar.LayoutParameters = lineParams;
            }
        }

        /// <summary>
        /// Maps m, f and n to the long genders; any other value gives Any.
        /// </summary>
        private SanGenderLatin ToLongGender(SanGenderLatinShort shortGender)
        {
            switch (shortGender)
            {
                case SanGenderLatinShort.m: return SanGenderLatin.Masculine;
                case SanGenderLatinShort.f: return SanGenderLatin.Feminine;
                case SanGenderLatinShort.n: return SanGenderLatin.Neuter;
                default: return SanGenderLatin.Any;
            }
        }

        /// <summary>
        /// Flattens declension rows into display rows. The first is a header row with a null Case
        /// and the three number labels. Then comes one row per case, named by casting DeclNum to
        /// Vibhakti or VibhaktiLatin. Singular and dual cells join three alternative forms, plural
        /// cells two. OnLinkClick uses the result to describe the declension link.
        /// </summary>
        protected ObservableCollection<SimpleDeclension> GetSimpleDeclensions(ObservableCollection<DeclDevaList> declensions)
        {
            ObservableCollection<SimpleDeclension> list = new ObservableCollection<SimpleDeclension>();
            string singularLabel = Core.Settings.GrammarScript == SanskritScript.Devanagari ? SanNumber.एकवचनम्.ToString() : SanNumberLatin.Singular.ToString();
            string dualLabel = Core.Settings.GrammarScript == SanskritScript.Devanagari ? SanNumber.द्विवचनम्.ToString() : SanNumberLatin.Dual.ToString();
            string pluralLabel = Core.Settings.GrammarScript == SanskritScript.Devanagari ? SanNumber.बहुवचनम्.ToString() : SanNumberLatin.Plural.ToString();
            list.Add(new SimpleDeclension { Case = null, Singular = singularLabel, Dual = dualLabel, Plural = pluralLabel });

            foreach (DeclDevaList decl in declensions)
            {
                string caseLabel = Core.Settings.GrammarScript == SanskritScript.Devanagari ?
                    ((Vibhakti)decl.DeclNum).ToString() : ((VibhaktiLatin)decl.DeclNum).ToString();
                string singularcp = TextService.MakeComplexDeclensionForm(decl.Singular, decl.Singular2, decl.Singular3);
                string singular = Core.Settings.PreferableScript == SanskritScript.Devanagari ? singularcp : TextServices.ToTranscription(singularcp);
                string dualcp = TextService.MakeComplexDeclensionForm(decl.Dual, decl.Dual2, decl.Dual3);
                string dual = Core.Settings.PreferableScript == SanskritScript.Devanagari ? dualcp : TextServices.ToTranscription(dualcp);
                // Only two plural forms are passed; the third slot is null.
                string pluralcp = TextService.MakeComplexDeclensionForm(decl.Plural, decl.Plural2, null);
                string plural = Core.Settings.PreferableScript == SanskritScript.Devanagari ? pluralcp : TextServices.ToTranscription(pluralcp);



                // A vocative row whose three cells are all empty is left out.
                if (!(decl.DeclNum == (int)VibhaktiLatin.Vocative && string.IsNullOrEmpty(singular) && string.IsNullOrEmpty(dual) && string.IsNullOrEmpty(plural)))
                {
                    list.Add(new SimpleDeclension { Case = caseLabel, Singular = singular, Dual = dual, Plural = plural });
                }

                
            }
            return list;
        }
        /// <summary>
        /// Builds the model version of one class's conjugation from the first list that contains
        /// the class. It returns null for a null input or when no list has the class. Tense rows
        /// are deduplicated with ConjugationComparer, and participles and indeclinables are
        /// filtered to the class.
        /// </summary>
        private SimpleConjugations GetSimpleConjugations(ObservableCollection<ConjugationList> conjugationLists, string word, int groupNumber)
        {
            ConjugationList conjugation =
                conjugationLists?.FirstOrDefault(i => i.ConjDevaList.Any(j => j.Clas.Equals(groupNumber)));
            if (conjugation == null)
            {
                return null;
            }
            var tempConjugation =
                conjugation.ConjDevaList.Distinct(new ConjugationComparer());
            var tempIndeclinables =
                conjugation.IndeclinableDevaList.Where(i => i.Clas.Equals(groupNumber));
            return new SimpleConjugations
            {
                Word = word,
                Group = groupNumber,
                ConjugationsList = GetConjugationsByTense(tempConjugation),
                Participles = GetSimpleParticiples(conjugation.Participles.Where(i => i.Group.Equals(groupNumber))),
                Indeclinables = GetSimpleIndeclinables(tempIndeclinables),
            };
        }

        /// <summary>
        /// Groups by form and makes one ConjugationIndeclinable per form. The form key must be a
        /// member name of SanVerbIndeclinable, or Enum.Parse throws. Words get
        /// TextService.ApplyVerbCorrections and are transcribed when the preferred script is not
        /// Devanagari.
        /// </summary>
        private ObservableCollection<ConjugationIndeclinable> GetSimpleIndeclinables(IEnumerable<IndeclinableDevaList> unsortedIndeclinables)
        {
            ObservableCollection<ConjugationIndeclinable> forms = new ObservableCollection<ConjugationIndeclinable>();
            IEnumerable<IGrouping<string, IndeclinableDevaList>> grouped = unsortedIndeclinables.GroupBy(i => i.Form);
            foreach (IGrouping<string, IndeclinableDevaList> formIndeclinables in grouped)
            {
                if (formIndeclinables.Count() > 0)
                {
                    IndeclinableDevaList firstIndeclinable = formIndeclinables.First();
                    ConjugationIndeclinable newIndeclinable = new ConjugationIndeclinable
                    {
                        Group = firstIndeclinable.Clas,
                        Type = (SanVerbIndeclinable)Enum.Parse(typeof(SanVerbIndeclinable), formIndeclinables.Key),
                        IndeclinableTitle = Core.Settings.GrammarScript == SanskritScript.Devanagari ?
                            formIndeclinables.Key :
                            TextService.GetIndeclVerbFormLatin(formIndeclinables.Key),
                        Forms = Core.Settings.PreferableScript == SanskritScript.Devanagari ?
                            formIndeclinables.Select(i => TextService.ApplyVerbCorrections(i.Word)).ToArray() :
                            formIndeclinables.Select(i => TextServices.ToTranscription(TextService.ApplyVerbCorrections(i.Word))).ToArray(),
                    };
                    forms.Add(newIndeclinable);
                }
            }
            return forms;
        }
        /// <summary>
        /// Groups participles by their full form name and turns each group into a
        /// ConjugationParticiple with one form pair per chunk of three.
        /// </summary>
        private ObservableCollection<ConjugationParticiple> GetSimpleParticiples(IEnumerable<Participle> unsortedParticiples)
        {
            // ToList evaluates the grouping once, before the loop.
            var groupedParticiples = unsortedParticiples.GroupBy(i => TextService.GetFullVerbFormName(i.ParticipleName)).ToList();

            ObservableCollection<ConjugationParticiple> forms = new ObservableCollection<ConjugationParticiple>();
            foreach (IGrouping<string, Participle> formParticiples in groupedParticiples)
            {
                if (formParticiples.Count() == 0)
                    continue;
                Participle firstParticiple = formParticiples.First();
                // The conjugation type comes from the group's first participle, parsed as
                // SanConjugationType and converted to its Latin counterpart. The key, with spaces
                // replaced by underscores, must name a SanParticipleLatin member, or Enum.Parse
                // throws.
                ConjugationParticiple participleForm = new ConjugationParticiple
                {
                    ConjugationType = TextService.GetSanConjugationTypeLatin(
                        (SanConjugationType)Enum.Parse(typeof(SanConjugationType), firstParticiple.ConjugationType)),
                    Group = firstParticiple.Group,
                    ParticipleType = (SanParticipleLatin)Enum.Parse(typeof(SanParticipleLatin), formParticiples.Key.Replace(" ", "_")),
                    Forms = new ObservableCollection<ConjugationParticipleForm>(),
                };
                // The Latin title reverses that naming: "___" becomes " / " and then "_" becomes a
                // space, so "A___B_C" shows as "A / B C".
                participleForm.ParticipleTitle = Core.Settings.GrammarScript == SanskritScript.Devanagari ?
                            formParticiples.Key : participleForm.ParticipleType.ToString().Replace("___", " / ").Replace("_", " ");

                // Uses the same chunking as the on-screen list: sort by Noun, take threes, drop
                // the trailing remainder. Each chunk must keep at least two distinct nouns,
                // because item[0] is read as the masculine/neuter form and item[1] as the feminine
                // form.
                var orderedParticiples = formParticiples.OrderBy(i => i.Noun);
                var list = new List<string[]>();

                for (int x = 0; x < orderedParticiples.Count() / 3; x++)
                {
                    var arr = orderedParticiples.Skip(x * 3).Take(3).OrderByDescending(j => j.Gender).Select(j => j.Noun).Distinct().ToArray();
                    list.Add(arr);
                }
                for (int y = 0; y < list.Count(); y++)
                {
                    string[] item = list.ElementAt(y);
                    var maleNeutral = TextService.ApplyVerbCorrections(item[0]);
                    var female = TextService.ApplyVerbCorrections(item[1]);
                    ConjugationParticipleForm conjugationParticipleForm = new ConjugationParticipleForm
                    {
                        MasculineNeuter = Core.Settings.PreferableScript == SanskritScript.Devanagari ?
                            maleNeutral : TextServices.ToTranscription(maleNeutral),
                        Feminine = Core.Settings.PreferableScript == SanskritScript.Devanagari ?
                            female : TextServices.ToTranscription(female),
                    };
                    participleForm.Forms.Add(conjugationParticipleForm);
                }
                forms.Add(participleForm);
            }
            return forms;
        }
        /// <summary>
        /// Groups rows by tense, and within each tense by voice, giving each tense key with its
        /// voice groups. Tenses that are empty or not in TextService.SanTenses are skipped. Each
        /// row fills one person slot of its voice, and each voice one slot of the tense, chosen by
        /// the Devanagari keys; a row or voice with any other key is built but not attached.
        /// </summary>
        private ObservableCollection<ConjugationTense> GetConjugationsByTense(IEnumerable<ConjDevaList> unsortedList)
        {
            var groupedByTense = unsortedList.GroupBy(conj => conj.Tense)
            .SelectMany(tenseGroup => tenseGroup.GroupBy(conj => conj.Voice), 
                (tenseGroup, voiceGroup) => new { tenseGroup, voiceGroup }).GroupBy(c => c.tenseGroup.Key, c => c.voiceGroup).ToList();

            ObservableCollection<ConjugationTense> forms = new ObservableCollection<ConjugationTense>();
            foreach (IGrouping<string, IGrouping<string, ConjDevaList>> tenseWrapper in groupedByTense)
            {
                if (!string.IsNullOrEmpty(tenseWrapper.Key) && TextService.SanTenses.Contains(tenseWrapper.Key))
                {
                    ConjugationTense tense = new ConjugationTense();
                    // The Latin tense name, with spaces as underscores, must name a SanTenseLatin
                    // member, or Enum.Parse throws.
                    tense.Tense = (SanTenseLatin)Enum.Parse(typeof(SanTenseLatin),
                        TextService.GetTenseLatin(tenseWrapper.Key).Replace(" ", "_"));
                    tense.TenseTitle = Core.Settings.GrammarScript == SanskritScript.Devanagari ?
                            tenseWrapper.Key : TextService.GetTenseLatin(tenseWrapper.Key);
                    foreach (IGrouping<string, ConjDevaList> voiceWrapper in tenseWrapper)
                    {
                        ConjugationVoice voice = new ConjugationVoice();
                        foreach (ConjDevaList conjugation in voiceWrapper)
                        {
                            // Each cell joins up to four alternative forms and applies the verb
                            // corrections before any transcription.
                            string singular =
                                TextService.ApplyVerbCorrections(TextService.MakeComplexConjugationForm(conjugation.Singular, conjugation.Singular2,
                                conjugation.Singular3, conjugation.Singular4));
                            string dual =
                                TextService.ApplyVerbCorrections(TextService.MakeComplexConjugationForm(conjugation.Dual, conjugation.Dual2,
                                conjugation.Dual3, conjugation.Dual4));
                            string plural =
                                TextService.ApplyVerbCorrections(TextService.MakeComplexConjugationForm(conjugation.Plural, conjugation.Plural2,
                                conjugation.Plural3, conjugation.Plural4));

                            ConjugationPerson person = new ConjugationPerson
                            {
                                Singular = Core.Settings.PreferableScript == SanskritScript.Devanagari ? singular : TextServices.ToTranscription(singular),
                                Dual = Core.Settings.PreferableScript == SanskritScript.Devanagari ? dual : TextServices.ToTranscription(dual),
                                Plural = Core.Settings.PreferableScript == SanskritScript.Devanagari ? plural : TextServices.ToTranscription(plural),
                            };
                            // Persons map as in SetConjugations: प्रथम to Third, मध्यम to Second
                            // and उत्तम to First.
                            switch (conjugation.Person)
                            {
                                case "प्रथम":
                                    person.Person = SanPersonLatin.Third;
                                    person.PersonTitle = Core.Settings.GrammarScript == SanskritScript.Devanagari ? SanPerson.प्रथम.ToString() : SanPersonLatin.Third.ToString();
                                    voice.ThirdPerson = person;
                                    break;
                                case "मध्यम":
                                    person.Person = SanPersonLatin.Second;
                                    person.PersonTitle = Core.Settings.GrammarScript == SanskritScript.Devanagari ? SanPerson.मध्यम.ToString() : SanPersonLatin.Second.ToString();
                                    voice.SecondPerson = person;
                                    break;
                                case "उत्तम":
                                    person.Person = SanPersonLatin.First;
                                    person.PersonTitle = Core.Settings.GrammarScript == SanskritScript.Devanagari ? SanPerson.उत्तम.ToString() : SanPersonLatin.First.ToString();
                                    voice.FirstPerson = person;
                                    break;
                            }
                        }
                        // Voices map परस्मैपदे to Active, आत्मनेपदे to Middle and कर्मणि to
                        // Passive, matching the three tables in SetConjugations.
                        switch (voiceWrapper.Key)
                        {
                            case "परस्मैपदे":
                                voice.Voice = SanVoiceLatin.Active;
                                voice.VoiceTitle = Core.Settings.GrammarScript == SanskritScript.Devanagari ? SanVoice.परस्मैपदे.ToString() : SanVoiceLatin.Active.ToString();
                                tense.Active = voice;
                                break;
                            case "आत्मनेपदे":
                                voice.Voice = SanVoiceLatin.Middle;
                                voice.VoiceTitle = Core.Settings.GrammarScript == SanskritScript.Devanagari ? SanVoice.आत्मनेपदे.ToString() : SanVoiceLatin.Middle.ToString();
                                tense.Middle = voice;
                                break;
                            case "कर्मणि":
                                voice.Voice = SanVoiceLatin.Passive;
                                voice.VoiceTitle = Core.Settings.GrammarScript == SanskritScript.Devanagari ? SanVoice.कर्मणि.ToString() : SanVoiceLatin.Passive.ToString();
                                tense.Passive = voice;
                                break;
                        }
                    }
                    forms.Add(tense);
                }
            }
            return forms;
        }

        /// <summary>
        /// Forms a share link only after a finished load, with a non-empty word and no request
        /// pending. openingLink stays set until OnComplete, so taps in between are ignored.
        /// </summary>
        private void OnLinkClick()
        {
            if (isLoaded && !string.IsNullOrEmpty(WordName) && !openingLink)
            {
                // Declensions is checked first. On the verb path it is null, or cleared by
                // LoadConjugation, so the conjugation branch runs there.
                if (Declensions?.Count > 0)
                {
                    // The title and description come from LinkService, and the query reads
                    // "word=<word>&gender=<short gender>". The event records which kind of link
                    // was formed.
                    string title = LinkService.GetDeclensionTitle(WordName, Gender);
                    string dynamicLink = string.Format("word={0}&gender={1}", WordName, TextService.ToShort(Gender));
                    string type = "Declensions";
                    EventAnalyst.TrackEvent(SanEvents.DynamicLinkFormed, 
                        new Dictionary<string, string> { { "Type", type } });
                    NavigationService.FormDynamicLink(type.ToLower(), dynamicLink, title,  LinkService.GetDeclensionDescription(GetSimpleDeclensions(Declensions)), this);
                    openingLink = true;
                }
                else if (Conjugations?.Count() > 0)
                {
                    string title = LinkService.GetConjugationTitle(WordName, Group, loadedConjType);
                    // The query carries the parsed class and the lowercased type name; for
                    // example, class 10 with Normal gives "group=10&type=normal".
                    string dynamicLink = string.Format("word={0}&group={1}&type={2}", WordName, Group, loadedConjType.ToString().ToLower());
                    string type = "Conjugations";
                    EventAnalyst.TrackEvent(SanEvents.DynamicLinkFormed,
                        new Dictionary<string, string> { { "Type", type } });
                    NavigationService.FormDynamicLink(type.ToLower(), dynamicLink, title, LinkService.GetConjugationDescription(SimpleConjugations), this);
                    openingLink = true;
                }
            }
        }

        /// <summary>
        /// Completion callback of the link request. It clears openingLink whether or not the
        /// request succeeded, shares the short link on success, and shows nothing on failure.
        /// </summary>
        public void OnComplete(global::Android.Gms.Tasks.Task task)
        {
            openingLink = false;
            if (task.IsSuccessful)
            {
                // The task result is cast to IShortDynamicLink to read the short link, which is
                // passed to NavigationService for sharing.
                var shortLink = task.Result.JavaCast<Firebase.DynamicLinks.IShortDynamicLink>().ShortLink;
                NavigationService.ShareDynamicLink(this, shortLink);
            }
        }
    }
}
