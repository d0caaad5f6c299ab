/*
 * Prepares a verb's conjugation data for export as a list of selectable entries. There is one
 * entry per tense, carrying a selectable voice for each voice that tense has. One more entry each
 * is added for participles and indeclinables when present. Every entry starts selected, and the
 * title names the word and its class in the preferred script.
 */
using System.Collections.ObjectModel;
using IxvaLia.Core.Models;
using NorraZo.Core.Services;

namespace IxvaLia.Core.Pages
{
    public class VerbFormsExportPage : BasePage
    {
        public SimpleConjugations conjugations { get; private set; }
        public ObservableCollection<SelectableVerbForm> SelectableFormsList { get; private set; }

        /// <summary>
        /// conjugations must not be null, since FormSelectableList reads its lists without a null
        /// check on the object itself.
        /// </summary>
        public VerbFormsExportPage(SimpleConjugations conjugations)
        {
            this.conjugations = conjugations;
            this.SelectableFormsList = this.FormSelectableList(conjugations);
        }

        private ObservableCollection<SelectableVerbForm> FormSelectableList(SimpleConjugations conjugations)
        {
            var result = new ObservableCollection<SelectableVerbForm>();
            // A tense lacking a voice leaves that voice null on its item; entries follow
            // ConjugationsList order, then Participles, then Indeclinables.
            if (conjugations.ConjugationsList?.Count > 0)
            {
                foreach (var form in conjugations.ConjugationsList)
                {
                    var formItem = new SelectableConjugationTense { Name = form.TenseTitle };
                    if (form.Active != null)
                        formItem.Active = new SelectableConjugationTense.SelectableVoice { Name = form.Active.VoiceTitle, IsSelected = true };
                    if (form.Middle != null)
                        formItem.Middle = new SelectableConjugationTense.SelectableVoice { Name = form.Middle.VoiceTitle, IsSelected = true };
                    if (form.Passive != null)
                        formItem.Passive = new SelectableConjugationTense.SelectableVoice { Name = form.Passive.VoiceTitle, IsSelected = true };
                    result.Add(formItem);
                }
            }
            if (conjugations.Participles?.Count > 0)
                result.Add(new SelectableVerbForm { Name = "Participles", IsSelected = true });
            if (conjugations.Indeclinables?.Count > 0)
                result.Add(new SelectableVerbForm { Name = "Indeclinables", IsSelected = true });

            return result;
        }

        public SimpleConjugations GetSelectedConjugations()
        {
            return this.conjugations;
        }

        public string Title
        {
            get
            {
                // With Devanagari preferred, a word of class 1 yields "Export " and the word
                // followed by "  ◦  cl.1  ◦  IxvaLia"; otherwise the word is transcribed. A null
                // or empty word gives just the app name.
                if (!string.IsNullOrEmpty(conjugations?.Word))
                {
                    var name = Settings.PreferableScript == SanskritScript.Devanagari ?
                        $"Export {this.conjugations.Word}  ◦  cl.{this.conjugations.Group}  ◦  IxvaLia" : $"Export {TextServices.ToTranscription(this.conjugations.Word)}  ◦  cl.{this.conjugations.Group}  ◦  IxvaLia";
                    return name;
                }
                return "IxvaLia";
            }
        }
    }
}
