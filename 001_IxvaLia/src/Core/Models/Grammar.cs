/*
 * One grammatical reading of a word form as read from JSON. It has noun fields (gender, case) and
 * verb fields (class, tense, voice, person), flagged by Noun and Verb, which GrammarComparer tests
 * against "1". SimpleGrammar and SimpleGrammarSet are lighter shapes that group part strings and
 * formatted text under a base word and a word.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using IxvaLia.Core.Extensions;
using IxvaLia.LocalDB;
using NorraZo.Core.Models;

namespace IxvaLia.Core.Models
{
	public class Grammar
	{
        [JsonProperty("baseword")]
        public string BaseWord { get; set; }

        [JsonProperty("grammar")]
        public string GrammarDescription { get; set; }

        [JsonProperty("number")]
        public string Number { get; set; }

        [JsonProperty("part")]
        public string Part { get; set; }

        [JsonProperty("noun")]
        public string Noun { get; set; }

        [JsonProperty("gender")]
        public string Gender { get; set; }

        [JsonProperty("caze")]
        public string Caze { get; set; }

        [JsonProperty("verb")]
        public string Verb { get; set; }

        /// <summary>
        /// Nullable, so a null or missing clazz stays null instead of becoming 0.
        /// </summary>
        [JsonProperty("clazz")]
        public int? Clazz { get; set; }

        [JsonProperty("tense")]
        public string Tense { get; set; }

        [JsonProperty("voice")]
        public string Voice { get; set; }

        [JsonProperty("person")]
        public string Person { get; set; }

        private string conjugationType;
        [JsonProperty("conjugation")]
        public string ConjugationType
        {
            get { return conjugationType; }
            set 
            {
                // Null or empty becomes the text of SanConjugationType's first member. This runs
                // only when a value is assigned: "conjugation": "" yields the default, but an
                // absent key leaves null.
                if(String.IsNullOrEmpty(value))
                {
                    conjugationType = "अप्रत्ययान्तधातु";
                }
                else
                {
                    conjugationType = value; 
                }
            }
        }

        [JsonProperty("form")]
        public string Form { get; set; }
    }

    public class SimpleGrammar
    {
        public string BaseWord { get; set; }

        public ObservableCollection<string> Parts { get; set; }

        public string FormattedGrammar { get; set; }
    }

    public class SimpleGrammarSet
    {
        public string Word { get; set; }

        public ObservableCollection<SimpleGrammar> Grammar { get; set; }
    }
}
