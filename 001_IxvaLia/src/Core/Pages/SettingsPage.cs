/*
 * Backs the settings screen by exposing stored preferences as properties that write straight to
 * Settings, most of them also logging an analytics event. It builds two lists for the view: the
 * dictionary sources in the user's stored order, and the themes. Dictionary and script changes are
 * only flagged while the page is open. OnPageClose saves the source order, then raises the static
 * DictionariesChanged and ScriptChanged events at most once each. The instance event
 * AllDictionariesChanged reports whenever SelectDictionary flips the all-selected state.
 */
using System;
using System.Collections.ObjectModel;
using IxvaLia.Core.Interfaces;
using IxvaLia.Core.Models;
using System.Linq;
using IxvaLia.Core.Services;

namespace IxvaLia.Core.Pages
{
    public class SettingsPage : BasePage, ICheckedChanged
    {
        /// <summary>
        /// Set by the dictionary selectors and the PreferableScript setter; read and cleared in
        /// OnPageClose.
        /// </summary>
        private bool isDictionariesChanged, isScriptChanged;

        public ObservableCollection<DictOrigin> DictOriginsList { get; private set; }
        public ObservableCollection<ThemeItem> ThemesList { get; private set; }

        public SettingsPage()
        {
            this.SetOriginsList();
            this.SetThemesList();
        }

        private void SetThemesList()
        {
            ThemesList = new ObservableCollection<ThemeItem>();
            // One item per SanTheme value, marked active when it equals the stored theme.
            foreach (SanTheme theme in Enum.GetValues(typeof(SanTheme)))
            {
                var theItem = new ThemeItem { IsActive = Settings.Theme == theme ? true : false, Theme = theme, Name = theme.ToString() };
                ThemesList.Add(theItem);
            }
        }

        private void SetOriginsList()
        {
            DictOriginsList = new ObservableCollection<DictOrigin>();

            // DictionariesOrder is a comma-separated list of stored keys; each known key becomes a
            // DictOrigin with a display title, a language code and its stored selection flag, in
            // stored order. Unknown keys, and "MacdonellUkr" when the local database is not in
            // use, are skipped by continue. The keys "spokensanskrit" and "kocherhina" get the
            // titles "Spoken Sanskrit" and "Kochergina", which SaveOriginOrder maps back.
            var origins = Settings.DictionariesOrder.Split(',');
            foreach (var origin in origins)
            {
                DictOrigin originItem = null;
                switch (origin)
                {
                    case "Monier":
                        originItem = new DictOrigin("Monier", "eng", Settings.IsMonier);
                        break;
                    case "Macdonell":
                        originItem = new DictOrigin("Macdonell", "eng", Settings.IsMcDonell);
                        break;
                    case "Apte":
                        originItem = new DictOrigin("Apte", "eng", Settings.IsApte);
                        break;
                    case "Kochergina":
                    case "kocherhina":
                        originItem = new DictOrigin("Kochergina", "rus", Settings.IsKocherhina);
                        break;
                    case "spokensanskrit":
                        originItem = new DictOrigin("Spoken Sanskrit", "eng", Settings.IsSpokenSanskrit);
                        break;
                    case "Stchoupak":
                        originItem = new DictOrigin("Stchoupak", "fr", Settings.IsStchoupak);
                        break;
                    case "Wilson":
                        originItem = new DictOrigin("Wilson", "eng", Settings.IsWilson);
                        break;
                    case "MacdonellUkr":
                        if (!VersionManager.UseLocalDB)
                            continue;
                        originItem = new DictOrigin("MacdonellUkr", "ukr", Settings.IsMacdonellUkr); //this only for local db
                        break;
                    default:
                        continue;
                }

                if (originItem != null)
                    DictOriginsList.Add(originItem);
            }
        }

        /// <summary>
        /// Checks seven flags; IsMacdonellUkr is not part of the all-selected state.
        /// </summary>
        public bool IsAllDictionariesSelected
        {
            get
            {
                if (Settings.IsMonier && Settings.IsMcDonell && Settings.IsApte && Settings.IsSpokenSanskrit && Settings.IsKocherhina && Settings.IsStchoupak && Settings.IsWilson)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Sets Selected on every item in the list, while Settings receives only the seven flags
        /// that IsAllDictionariesSelected reads.
        /// </summary>
        public void SelectAllDictionaries(bool isSelected)
        {
            this.isDictionariesChanged = true;

            foreach (var item in this.DictOriginsList)
                item.Selected = isSelected;

            Settings.IsMonier = isSelected;
            Settings.IsMcDonell = isSelected;
            Settings.IsApte = isSelected;
            Settings.IsSpokenSanskrit = isSelected;
            Settings.IsKocherhina = isSelected;
            Settings.IsStchoupak = isSelected;
            Settings.IsWilson = isSelected;
        }

        public void SelectDictionary(SanDictionaries dict, bool isSelected)
        {
            this.isDictionariesChanged = true;
            // The all-selected state is captured before the change, so AllDictionariesChanged
            // fires only on a transition: with all seven on, deselecting Apte raises it with
            // false, and deselecting a second one raises nothing.
            var wasAllDictSelected = this.IsAllDictionariesSelected;

            switch (dict)
            {
                case SanDictionaries.Monier:
                    Settings.IsMonier = isSelected;
                    break;
                case SanDictionaries.Macdonell:
                    Settings.IsMcDonell = isSelected;
                    break;
                case SanDictionaries.Apte:
                    Settings.IsApte = isSelected;
                    break;
                case SanDictionaries.Spoken:
                    Settings.IsSpokenSanskrit = isSelected;
                    break;
                case SanDictionaries.Kocherhina:
                    Settings.IsKocherhina = isSelected;
                    break;
                case SanDictionaries.Stchoupak:
                    Settings.IsStchoupak = isSelected;
                    break;
                case SanDictionaries.Wilson:
                    Settings.IsWilson = isSelected;
                    break;
                case SanDictionaries.MacdonellUkr:
                    Settings.IsMacdonellUkr = isSelected;
                    break;
            }

            if (wasAllDictSelected != IsAllDictionariesSelected)
                AllDictionariesChanged?.Invoke(this, IsAllDictionariesSelected);
        }

        public SanskritScript PreferableScript
        {
            get { return Settings.PreferableScript; }
            set
            {
                // Only this script setting marks the page, so ScriptChanged is raised on close;
                // GrammarScript changes raise no event here.
                this.isScriptChanged = true;
                Settings.PreferableScript = value;
                EventAnalyst.TrackEvent(SanEvents.ScriptChanged);
            }
        }

        public SanskritScript GrammarScript
        {
            get { return Settings.GrammarScript; }
            set
            {
                Settings.GrammarScript = value;
                EventAnalyst.TrackEvent(SanEvents.GrammarScriptChanged);
            }
        }

        public int FontSize
        {
            get { return Settings.FontSize; }
            set
            {
                // Settings is written only when the size actually differs.
                if (Settings.FontSize != value)
                    Settings.FontSize = value;
            }
        }

        public SearchMode DefaultSearchMode
        {
            get { return Settings.SearchMode; }
            set
            {
                Settings.SearchMode = value;
                EventAnalyst.TrackEvent(SanEvents.DefaultSearchMode);
            }
        }

        public bool IsShownOriginForms
        {
            get { return Settings.ShowBaseForms; }
            set
            {
                Settings.ShowBaseForms = value;
                EventAnalyst.TrackEvent(SanEvents.ShowingBaseForms);
            }
        }

        public bool IsShownDictInfo
        {
            get { return Settings.ShowDictInfo; }
            set
            {
                Settings.ShowDictInfo = value;
                EventAnalyst.TrackEvent(SanEvents.ShowingDictInfo);
            }
        }

        public bool IsStoredHistory
        {
            get { return Settings.StoreHistory; }
            set
            {
                Settings.StoreHistory = value;
                EventAnalyst.TrackEvent(SanEvents.StoringHistory);
            }
        }

        public SanTheme Theme
        {
            get { return Settings.Theme; }
            set
            {
                // The list flags are updated before the stored theme, so the view's active marker
                // matches the new value.
                this.ChangeThemeInList(value);
                Settings.Theme = value;
                EventAnalyst.TrackEvent(SanEvents.ThemeChanged);
            }
        }

        private void ChangeThemeInList(SanTheme value)
        {
            if (ThemesList != null)
            {
                foreach (var theItem in ThemesList)
                {
                    if (theItem.Theme == value)
                        theItem.IsActive = true;
                    else
                        theItem.IsActive = false;
                }
            }
        }

        /// <summary>
        /// Position indexes DictOriginsList as the view shows it. The item's title, in either its
        /// display or its stored spelling, picks the dictionary, and an unknown title does nothing.
        /// </summary>
        public void CheckedChange(int position, bool isSelected)
        {
            switch (this.DictOriginsList[position].Title)
            {
                case "Monier":
                    this.SelectDictionary(SanDictionaries.Monier, isSelected);
                    break;
                case "Macdonell":
                    this.SelectDictionary(SanDictionaries.Macdonell, isSelected);
                    break;
                case "Apte":
                    this.SelectDictionary(SanDictionaries.Apte, isSelected);
                    break;
                case "Kochergina":
                case "kocherhina":
                    this.SelectDictionary(SanDictionaries.Kocherhina, isSelected);
                    break;
                case "spokensanskrit":
                case "Spoken Sanskrit":
                    this.SelectDictionary(SanDictionaries.Spoken, isSelected);
                    break;
                case "Stchoupak":
                    this.SelectDictionary(SanDictionaries.Stchoupak, isSelected);
                    break;
                case "Wilson":
                    this.SelectDictionary(SanDictionaries.Wilson, isSelected);
                    break;
                case "MacdonellUkr":
                    this.SelectDictionary(SanDictionaries.MacdonellUkr, isSelected);
                    break;
                default:
                    break;
            }
        }

        public void OnConjugationInfoClick()
        {
            MessageService.ShowMessage(this, "Allows to hide verb forms in the beginning of word article in some dictionaries", MessageService.MessageDuration.Long, true);
        }

        public void OnOriginFormsInfoClick()
        {
            MessageService.ShowMessage(this, "Shows or hides origin forms of the word at the top of word articles page", MessageService.MessageDuration.Long, true);
        }

        public void SaveOriginOrder()
        {
            if (this.DictOriginsList?.Count > 0)
            {
                // Display titles are turned back into stored keys before joining with commas, so
                // titles Monier and Spoken Sanskrit give "Monier,spokensanskrit"; an "All," entry,
                // if present, is removed.
                var orderedOrigins = string.Join(",", this.DictOriginsList.Select(i => i.Title.Replace("Spoken Sanskrit", "spokensanskrit").Replace("Kochergina", "kocherhina")));
                if (orderedOrigins.Contains("All,"))
                    orderedOrigins = orderedOrigins.Replace("All,", "");

                Settings.DictionariesOrder = orderedOrigins;
            }
        }

        public override void OnPageClose()
        {
            // The order is saved on every close. Each flag is reset after its event, so a later
            // close does not repeat an event unless something changed again.
            this.SaveOriginOrder();

            if (this.isDictionariesChanged)
            {
                DictionariesChanged?.Invoke(this, EventArgs.Empty);
                this.isDictionariesChanged = false;
                EventAnalyst.TrackEvent(SanEvents.SelectedDictionaries);
            }

            if (this.isScriptChanged)
            {
                ScriptChanged?.Invoke(this, EventArgs.Empty);
                this.isScriptChanged = false;
            }

            base.OnPageClose();
        }

        /// <summary>
        /// Static, so subscribers hear changes from any SettingsPage instance.
        /// </summary>
        public static event EventHandler DictionariesChanged;
        public static event EventHandler ScriptChanged;
        public event EventHandler<bool> AllDictionariesChanged;
    }
}
