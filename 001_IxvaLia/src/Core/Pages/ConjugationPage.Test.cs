/*
 * Holds a verb and its class number and builds a page title from them in the same format as the
 * conjugation page, picking Devanagari or transcription from the preferred-script setting.
 */
using System;
using System.Threading.Tasks;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;
using NorraZo.Core.Services;

namespace IxvaLia.Core.Pages
{
    public class ConjugationPageTest
    {

        public string Word { get; set; }
        public int Group { get; set; }
        public SimpleConjugations Conjugations { get; private set; }
        /// <summary>
        /// Same format as ConjugationPage.Title, e.g. "X  ◦  cl.4  ◦  IxvaLia".
        /// </summary>
        public string Title
        {
            get
            {
                if (!String.IsNullOrEmpty(Word))
                {
                    // Any script setting other than Devanagari runs the word through
                    // ToTranscription before it is put into the title.
                    if (Settings.PreferableScript == SanskritScript.Devanagari)
                        return $"{Word}  ◦  cl.{Group}  ◦  IxvaLia";
                    else
                        return $"{Word.ToTranscription()}  ◦  cl.{Group}  ◦  IxvaLia";
                }
                // A null or empty Word gives only the bare app name, with no class part.
                return "IxvaLia";
            }
        }

        public ConjugationPageTest() { }

        public Task GetConjugations()
        {
            return Task.Factory.StartNew(async () =>
            {
                return;


            });
        }
    }
}
