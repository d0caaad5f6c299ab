/*
 * Display models for verb forms. SimpleConjugation nests tense, voice and person objects down to
 * singular, dual and plural strings; ConjugationParticiple lists masculine-neuter and feminine
 * form pairs; ConjugationIndeclinable holds an array of forms. SimpleConjugationOld is a flat row
 * with one form per number.
 */
using System;
using System.Collections.ObjectModel;

namespace IxvaLia.Core.Models
{
    public class SimpleConjugationOld
    {
        public int Id { get; set; }

        public int Group { get; set; }

        public string Tense { get; set; }

        public string Voice { get; set; }

        public string Person { get; set; }

        public string Singular { get; set; }

        public string Dual { get; set; }

        public string Plural { get; set; }

        /// <summary>
        /// An unset enum reads as Normal, the value 0 of SanConjugationTypeLatin.
        /// </summary>
        public SanConjugationTypeLatin ConjugationType { get; set; }
    }

    public class SimpleConjugation
    {
        /// <summary>
        /// No constructor creates these collections or nested objects, so each stays null until
        /// assigned.
        /// </summary>
        public ObservableCollection<ConjugationTense> TenseList { get; set; }
    }

    public class ConjugationTense
    {
        public SanTenseLatin Tense { get; set; }

        public string TenseTitle { get; set; }

        /// <summary>
        /// Each voice holds three persons with three numbers each, so a full tense has 27 form
        /// strings.
        /// </summary>
        public ConjugationVoice Active { get; set; }

        public ConjugationVoice Middle { get; set; }

        public ConjugationVoice Passive { get; set; }
    }

    public class ConjugationVoice
    {
        public SanVoiceLatin Voice { get; set; }

        public string VoiceTitle { get; set; }

        public ConjugationPerson ThirdPerson { get; set; }

        public ConjugationPerson SecondPerson { get; set; }

        public ConjugationPerson FirstPerson { get; set; }
    }

    public class ConjugationPerson
    {
        public SanPersonLatin Person { get; set; }

        public string PersonTitle { get; set; }

        public string Singular { get; set; }

        public string Dual { get; set; }

        public string Plural { get; set; }
    }

    public class ConjugationParticiple
    {
        public SanParticipleLatin ParticipleType { get; set; }

        public string ParticipleTitle { get; set; }

        public SanConjugationTypeLatin ConjugationType { get; set; }

        public int Group { get; set; }

        public ObservableCollection<ConjugationParticipleForm> Forms { get; set; }
    }

    public class ConjugationParticipleForm
    {
        public string MasculineNeuter { get; set; }

        public string Feminine { get; set; }
    }

    public class ConjugationIndeclinable
    {
        /// <summary>
        /// Also reads as Normal when unset.
        /// </summary>
        public SanConjugationTypeLatin ConjType { get; set; }

        public string IndeclinableTitle { get; set; }

        public int Group { get; set; }
         
        public SanVerbIndeclinable Type { get; set; }

        /// <summary>
        /// A plain array: its length is fixed once assigned, and changes raise no notifications,
        /// unlike the collections above.
        /// </summary>
        public string[] Forms { get; set; }
    }
}
