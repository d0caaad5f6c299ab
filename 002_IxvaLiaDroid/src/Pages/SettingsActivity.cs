/*
 * Runs the Android settings screen, keeping its widgets in step with stored settings and with a
 * SettingsPage object. OnCreate sets the theme, finds the views, relabels the search-mode buttons
 * for the Pro version, builds a draggable dictionary list, copies current values into the
 * controls, and only then attaches change handlers. Because the handlers come last, setting the
 * initial values does not fire them. Each later change is written back, either straight to
 * Settings or through page. The dictionary order is saved on pause, and a settings-changed
 * notification is raised on destroy.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using IxvaLia.Core;
using IxvaLia.Core.Models;
using IxvaLia.Core.Pages;
using IxvaLia.Core.Services;
using IxvaLia.Droid.Helpers;
using IxvaLia.Droid.Templates;
using AndroidX.RecyclerView.Widget;

namespace IxvaLia.Droid.Pages
{
    [Activity(Label = "Settings", Exported = false)]
    public class SettingsActivity : BaseActivityOld, ICheckedChanged, IOnStartDragListener
    {
        /// <summary>
        /// Some settings are read and written through this object rather than Settings directly; it
        /// also raises AllDictionariesChanged, which keeps the "all" checkbox in step.
        /// </summary>
        private SettingsPage page;

        private LinearLayout layout;
        private ItemTouchHelper rclTouchHelper;
        private RecyclerView rclOrigins;

        private CheckBox all;
        private CheckBox unlistedDicts;
        private CheckBox testDicts;
        private RadioGroup wordEntryBehavior;
        private RadioButton wordEntryPopup;
        private RadioButton wordEntryPage;
        private RadioGroup preferableScript;
        private RadioButton preferableScriptDeva;
        private RadioButton preferableScriptLatin;
        private RadioGroup rdbSearchMode;
        private RadioButton rdbSearchModeStrict;
        private RadioButton rdbSearchModeNonStrict;
        private RadioButton rdbSearchModeBaseForms;
        private CheckBox chkBoxStoreHistory;
        private CheckBox baseForms;
        private CheckBox checkDictInfo;
        private ImageView imgOriginFormsInfo;
        private ImageView imgDictInfoTip;
        private RadioGroup grammarScript;
        private RadioButton grammarScriptDeva;
        private RadioButton grammarScriptLatin;
        private CheckBox keyAssist;
        private RadioGroup theme;
        private RadioButton themeLight;
        private RadioButton themeDark;
        private SeekBar fontSize;

        /// <summary>
        /// The adapter is given this same collection, and SaveOriginOrder writes its current order
        /// back, so the row order held here is the order that gets stored.
        /// </summary>
        private ObservableCollection<DictOrigin> originsList;
        private OriginRecyclerAdapter adapter;

        /// <summary>
        /// The theme is applied before SetContentView so the layout inflates with it. FindAllViews
        /// must run first because every later step uses the fields it fills. SetControlsEvent runs
        /// last so the values set by SetFromSettings do not trigger its handlers.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Services.Designer.SetTheme(this);
            SetContentView(Resource.Layout.SettingsLayout);

            page = new SettingsPage();
            CreateActionBar(this);
            this.ActionBar.Title = "Settings";

            FindAllViews();
            SetSearchModeButtons();
            LoadOriginsList();
            SetFromSettings();
            SetControlsEvent();
        }

        /// <summary>
        /// Splits Settings.DictionariesOrder on commas and turns each known token into a row with a
        /// display title, a language code and its current enabled flag. Unknown tokens are skipped,
        /// and a repeated token yields a repeated row. For example, "Apte,kocherhina,Wilson" gives
        /// three rows titled Apte, Kochergina and Wilson, in that order.
        /// </summary>
        private void LoadOriginsList()
        {
            originsList = new ObservableCollection<DictOrigin>();

            String[] list = Settings.DictionariesOrder.Split(',');
            foreach (String item in list)
            {
                DictOrigin origin = null;

                switch (item)
                {
                    case "Monier":
                        origin = new DictOrigin(("Monier"), "eng", Settings.IsMonier);
                        break;

                    case "Macdonell":
                        origin = new DictOrigin(("Macdonell"), "eng", Settings.IsMcDonell);
                        break;

                    case "Apte":
                        origin = new DictOrigin(("Apte"), "eng", Settings.IsApte);
                        break;

                    // Both spellings are accepted. The row title is "Kochergina", and
                    // SaveOriginOrder writes it back as "kocherhina".
                    case "kocherhina":
                    case "Kochergina":
                        origin = new DictOrigin(("Kochergina"), "rus", Settings.IsKocherhina);
                        break;

                    // The stored token "spokensanskrit" becomes the display title "Spoken
                    // Sanskrit"; SaveOriginOrder reverses this mapping.
                    case "spokensanskrit":
                        origin = new DictOrigin(("Spoken Sanskrit"), "eng", Settings.IsSpokenSanskrit);
                        break;

                    case "Stchoupak":
                        origin = new DictOrigin(("Stchoupak"), "fr", Settings.IsStchoupak);
                        break;

                    case "Wilson":
                        origin = new DictOrigin(("Wilson"), "eng", Settings.IsWilson);
                        break;

                    default:
                        break;
                }

                if (origin != null)
                    originsList.Add(origin);
            }

            // The activity is passed twice, once for each interface it implements, ICheckedChanged
            // and IOnStartDragListener. Row checkbox changes therefore come back to CheckedChange,
            // and drag starts come back to OnStartDrag.
            adapter = new OriginRecyclerAdapter(originsList, this, this);
            var cb = new DragCallback(adapter, false);
            rclTouchHelper = new ItemTouchHelper(cb);
            // Attaching the helper to the list lets OnStartDrag begin drags on its rows.
            rclTouchHelper.AttachToRecyclerView(rclOrigins);

            LinearLayoutManager llm = new LinearLayoutManager(this);
            rclOrigins.SetLayoutManager(llm);
            rclOrigins.SetAdapter(adapter);
        }

        /// <summary>
        /// Only the Pro version swaps in the alternate labels and shows the non-strict button;
        /// otherwise the layout's own text and visibility stay in place.
        /// </summary>
        private void SetSearchModeButtons()
        {
            if (VersionManager.VersionType == SanVersionType.Pro)
            {
                rdbSearchModeStrict.Text = Resources.GetString(Resource.String.search_strict_free);
                rdbSearchModeNonStrict.Text = Resources.GetString(Resource.String.search_non_strict_free);
                rdbSearchModeNonStrict.Visibility = ViewStates.Visible;
            }
        }


        /// <summary>
        /// The theme handler calls this so the screen is rebuilt with the newly chosen theme.
        /// </summary>
        public override void Recreate()
        {
            base.Recreate();
        }

        /// <summary>
        /// Stores the scroll offset under "scrollY" so a recreate, such as the one after a theme
        /// change, returns to the same place.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            ScrollView scrollView = this.FindViewById<ScrollView>(Resource.Id.settings_scrollView1);
            int ScrollPosition = scrollView.ScrollY;
            outState.PutInt("scrollY", ScrollPosition);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
            var scrollY = savedInstanceState.GetInt("scrollY");
            var scrollView = this.FindViewById<ScrollView>(Resource.Id.settings_scrollView1);

            // GetInt gives 0 when the key is absent, and an offset of 0 needs no scrolling.
            if (scrollY > 0)
            {
                // The view must first lay out its elements before it can scroll.
                scrollView.Post(() => scrollView.ScrollTo(0, scrollY));
            }
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            // Dismisses any message shown through ShowToast, so it does not linger after leaving
            // the screen.
            this.HideToast();
        }

        private void FindAllViews()
        {
            layout = FindViewById<LinearLayout>(Resource.Id.settings_layout1);

            rclOrigins = FindViewById<RecyclerView>(Resource.Id.settings_recyclerOrigins);
            all = FindViewById<CheckBox>(Resource.Id.settings_checkBoxAll);
            preferableScript = FindViewById<RadioGroup>(Resource.Id.settings_radioGroupPreferableScript);
            preferableScriptDeva = FindViewById<RadioButton>(Resource.Id.settings_radioButtonPrefScriptDevanagari);
            preferableScriptLatin = FindViewById<RadioButton>(Resource.Id.settings_radioButtonPrefScriptLatin);
            rdbSearchMode = FindViewById<RadioGroup>(Resource.Id.settings_rdbGroupSeachMode);
            rdbSearchModeStrict = FindViewById<RadioButton>(Resource.Id.settings_rdbSeachModeStrict);
            rdbSearchModeNonStrict = FindViewById<RadioButton>(Resource.Id.settings_rdbSeachModeNonStrict);
            rdbSearchModeBaseForms = FindViewById<RadioButton>(Resource.Id.settings_rdbSeachModeBaseForms);
            chkBoxStoreHistory = FindViewById<CheckBox>(Resource.Id.settings_chkBoxStoreHistory);
            baseForms = FindViewById<CheckBox>(Resource.Id.settings_checkBoxBaseForms);
            checkDictInfo = FindViewById<CheckBox>(Resource.Id.settings_checkBoxDictInfo);
            imgOriginFormsInfo = FindViewById<ImageView>(Resource.Id.settings_imgOriginFormsInfo);
            imgDictInfoTip = FindViewById<ImageView>(Resource.Id.settings_imgDictInfoTip);
            // Chooses the light or dark variant of both info icons to match the current theme.
            if (Settings.Theme == SanTheme.Light)
            {
                imgOriginFormsInfo.SetImageResource(Resource.Drawable.info_light);
                imgDictInfoTip.SetImageResource(Resource.Drawable.info_light);
            }
            else
            {
                imgOriginFormsInfo.SetImageResource(Resource.Drawable.info_dark);
                imgDictInfoTip.SetImageResource(Resource.Drawable.info_dark);
            }
            grammarScript = FindViewById<RadioGroup>(Resource.Id.settings_radioGroupGrammarScript);
            grammarScriptDeva = FindViewById<RadioButton>(Resource.Id.settings_radioButtonGrammarScriptDevanagari);
            grammarScriptLatin = FindViewById<RadioButton>(Resource.Id.settings_radioButtonGrammarScriptLatin);
            keyAssist = FindViewById<CheckBox>(Resource.Id.settings_checkKeyboardAssist);
            theme = FindViewById<RadioGroup>(Resource.Id.settings_radioGroupTheme);
            themeLight = FindViewById<RadioButton>(Resource.Id.settings_themeLight);
            themeDark = FindViewById<RadioButton>(Resource.Id.settings_themeDark);

            fontSize = FindViewById<SeekBar>(Resource.Id.settings_fontSize);
            // Together with the offset of 10 used elsewhere, this range gives font sizes from 10
            // (progress 0) to 21 (progress 11).
            fontSize.Max = 11;
        }

        /// <summary>
        /// Search mode, origin forms and history are read through page; the other values are read
        /// from Settings directly.
        /// </summary>
        private void SetFromSettings()
        {
            var scriptResId = Settings.PreferableScript == SanskritScript.Devanagari
                ? preferableScriptDeva.Id
                : preferableScriptLatin.Id;
            preferableScript.Check(scriptResId);

            // If no case matches, this stays 0 and that value is passed to Check.
            int modeResId = 0;
            switch (page.DefaultSearchMode)
            {
                case SearchMode.Strict:
                    modeResId = rdbSearchModeStrict.Id;
                    break;
                case SearchMode.NonStrict:
                    modeResId = rdbSearchModeNonStrict.Id;
                    break;
                case SearchMode.BaseForms:
                    modeResId = rdbSearchModeBaseForms.Id;
                    break;
                default:
                    break;
            }
            rdbSearchMode.Check(modeResId);

            baseForms.Checked = page.IsShownOriginForms;
            checkDictInfo.Checked = Settings.ShowDictInfo;
            var grScriptResId = Settings.GrammarScript == SanskritScript.Devanagari
                ? grammarScriptDeva.Id
                : grammarScriptLatin.Id;
            grammarScript.Check(grScriptResId);
            chkBoxStoreHistory.Checked = page.IsStoredHistory;

            keyAssist.Checked = Settings.KeyboardAssist;

            // The theme group is set only in the Pro version; in the free version it keeps
            // whatever the layout defines.
            if (VersionManager.VersionType == SanVersionType.Pro)
            {
                var themeResId = Settings.Theme == SanTheme.Light
                    ? themeLight.Id
                    : themeDark.Id;
                theme.Check(themeResId);
            }

            // Going through OnAllDictCheckedChange updates the box without running
            // CheckAllDictionaries, which would rewrite the selection of every dictionary. This
            // call is also the first place that handler gets attached.
            this.OnAllDictCheckedChange(page.IsAllDictionariesSelected);

            // This is the inverse of the +10 used when saving; for example, a FontSize of 14 gives
            // progress 4.
            fontSize.Progress = Settings.FontSize - 10;
        }

        private void SetControlsEvent()
        {
            // Whenever page reports a new all-selected state, the box is updated silently, so the
            // change does not loop back into CheckAllDictionaries.
            page.AllDictionariesChanged += (s, e) => this.OnAllDictCheckedChange(e);

            preferableScript.CheckedChange += (s, e) =>
            {
                SanskritScript script = (e.CheckedId == preferableScriptDeva.Id) ? SanskritScript.Devanagari : SanskritScript.Latin;
                page.PreferableScript = script;
            };

            baseForms.CheckedChange += (s, e) => page.IsShownOriginForms = e.IsChecked;

            // Written straight to Settings rather than through page, and recorded as an analytics
            // event.
            checkDictInfo.CheckedChange += (s, e) =>
            {
                Settings.ShowDictInfo = e.IsChecked;
                EventAnalyst.TrackEvent(SanEvents.DictionaryInfo);
            };

            imgOriginFormsInfo.Click += (s, e) => MessageService.ShowMessage("Shows or hides origin forms of the word at the top of word articles page");
            imgDictInfoTip.Click += (s, e) => MessageService.ShowMessage("Allows to hide verb forms in the beginning of word article in some dictionaries");

            grammarScript.CheckedChange += (s, e) =>
            {
                SanskritScript script = (e.CheckedId == grammarScriptDeva.Id) ? SanskritScript.Devanagari : SanskritScript.Latin;
                page.GrammarScript = script;
            };

            // A checked id that matches none of the three buttons leaves the default search mode
            // unchanged.
            rdbSearchMode.CheckedChange += (s, e) =>
            {
                if (e.CheckedId == rdbSearchModeStrict.Id)
                    page.DefaultSearchMode = SearchMode.Strict;
                else if (e.CheckedId == rdbSearchModeNonStrict.Id)
                    page.DefaultSearchMode = SearchMode.NonStrict;
                else if (e.CheckedId == rdbSearchModeBaseForms.Id)
                    page.DefaultSearchMode = SearchMode.BaseForms;
            };

            chkBoxStoreHistory.CheckedChange += (s, e) => page.IsStoredHistory = e.IsChecked;

            keyAssist.CheckedChange += (s, e) =>
            {
                Settings.KeyboardAssist = e.IsChecked;
                EventAnalyst.TrackEvent(SanEvents.KeyboardAssist);
            };

            // The Pro version hides the two images d1 and d2 and makes the theme group live.
            if (VersionManager.VersionType == SanVersionType.Pro)
            {
                ImageView d1 = this.FindViewById<ImageView>(Resource.Id.settings_d1);
                ImageView d2 = this.FindViewById<ImageView>(Resource.Id.settings_d2);
                d1.Visibility = ViewStates.Gone;
                d2.Visibility = ViewStates.Gone;

                theme.CheckedChange += (s, e) =>
                {
                    if (e.CheckedId == themeLight.Id)
                    {
                        Settings.Theme = SanTheme.Light;
                    }
                    else if (e.CheckedId == themeDark.Id)
                    {
                        Settings.Theme = SanTheme.Dark;
                    }

                    EventAnalyst.TrackEvent(SanEvents.ThemeChange);

                    // Recreate rebuilds the screen with the new theme; the scroll position
                    // survives through OnSaveInstanceState and OnRestoreInstanceState.
                    Recreate();
                };
            }
            else
            {
                // The free version greys out the dark-theme option and marks every touch on it as
                // handled, so it cannot be selected. The message is shown only on the Down action,
                // so one press gives one message.
                themeDark.SetTextColor(Resources.GetColor(Resource.Color.gray550));

                themeDark.Touch += (s, e) =>
                {
                    if (e.Event.Action == MotionEventActions.Down)
                    {
                        ShowToast(VersionManager.OnlyInProMessage);
                    }
                    e.Handled = true;
                };

                // In the free version the dictionary-info checkbox is greyed out and disabled, and
                // its click handler shows the Pro-only message.
                checkDictInfo.Enabled = false;
                checkDictInfo.SetTextColor(Resources.GetColor(Resource.Color.gray550));
                checkDictInfo.Click += (s, e) => ShowToast(VersionManager.OnlyInProMessage);
            }

            // The first callback only shows the would-be size as a message; the second stores it
            // in Settings.FontSize. Both add the same offset of 10 to the progress.
            fontSize.SetOnSeekBarChangeListener(new SeekBarListener(
                () =>
                {
                    int newSize = fontSize.Progress + 10;
                    ShowToast(string.Format("Font size {0}", newSize));
                },
                () => Settings.FontSize = fontSize.Progress + 10));
        }

        /// <summary>
        /// Setting Checked raises CheckedChange, so the handler is removed first to keep the rows
        /// from being overwritten. Removing a handler that was never added has no effect, so this
        /// method also leaves CheckAllDictionaries attached exactly once.
        /// </summary>
        private void OnAllDictCheckedChange(bool isSelected)
        {
            all.CheckedChange -= CheckAllDictionaries;
            all.Checked = isSelected;
            all.CheckedChange += CheckAllDictionaries;
        }

        /// <summary>
        /// Saving here captures any drag reordering whenever the screen is left, whether by back,
        /// home or a theme recreate.
        /// </summary>
        protected override void OnPause()
        {
            SaveOriginOrder();
            base.OnPause();
        }

        /// <summary>
        /// Raises one change notification when the screen goes away, covering all the edits made on
        /// it.
        /// </summary>
        protected override void OnDestroy()
        {
            Settings.FireSettingsChanged();
            base.OnDestroy();
        }

        /// <summary>
        /// Marks every row selected or unselected, then refreshes the whole list, then passes the
        /// same state on to page.
        /// </summary>
        private void CheckAllDictionaries(Object sender, CompoundButton.CheckedChangeEventArgs e)
        { 
            for (int i = 0; i < originsList.Count; i++)
            {
                originsList.ElementAt(i).Selected = e.IsChecked;
            }
            adapter.NotifyDataSetChanged();
            page.SelectAllDictionaries(e.IsChecked);
        }

        /// <summary>
        /// Maps a row's display title to its dictionary and forwards the new selection to page. The
        /// lowercase token spellings are matched too, along with "MacdonellUkr". Titles that match
        /// no case are ignored. position must be a valid index into originsList.
        /// </summary>
        public void CheckedChange(int position, bool isSelected)
        {
            var target = originsList[position].Title;

            switch (target)
            {
                case "Monier":
                    page.SelectDictionary(SanDictionaries.Monier, isSelected);
                    break;
                case "Macdonell":
                    page.SelectDictionary(SanDictionaries.Macdonell, isSelected);
                    break;
                case "Apte":
                    page.SelectDictionary(SanDictionaries.Apte, isSelected);
                    break;
                case "Kochergina":
                case "kocherhina":
                    page.SelectDictionary(SanDictionaries.Kochergina, isSelected);
                    break;
                case "spokensanskrit":
                case "Spoken Sanskrit":
                    page.SelectDictionary(SanDictionaries.SpokenSanskrit, isSelected);
                    break;
                case "Stchoupak":
                    page.SelectDictionary(SanDictionaries.Stchoupak, isSelected);
                    break;
                case "Wilson":
                    page.SelectDictionary(SanDictionaries.Wilson, isSelected);
                    break;
                case "MacdonellUkr":
                    page.SelectDictionary(SanDictionaries.MacdonellUkr, isSelected);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Turns display titles back into stored tokens; for example, rows Monier, Spoken Sanskrit
        /// and Kochergina give "Monier,spokensanskrit,kocherhina". A null or empty list leaves the
        /// stored order untouched.
        /// </summary>
        private void SaveOriginOrder()
        {
            if (originsList != null && originsList.Count > 0)
            {
                Settings.DictionariesOrder = string.Join(',', originsList.Select(i => 
                    i.Title.Replace("Spoken Sanskrit", "spokensanskrit")
                            .Replace("Kochergina", "kocherhina")));
            }            
        }

        /// <summary>
        /// Hands the row's view holder to the touch helper so a drag starts from the adapter's
        /// request.
        /// </summary>
        public void OnStartDrag(RecyclerView.ViewHolder viewHolder)
        {
            rclTouchHelper.StartDrag(viewHolder);
        }
    }
}
