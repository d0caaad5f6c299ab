/*
 * Conjugation data for one word and group: tense tables, participles and indeclinables.
 * ConjugationGroups holds the available group numbers and an Error.
 */
using System.Collections.ObjectModel;
using NorraZo.Core.Models;

namespace IxvaLia.Core.Models
{
	public class SimpleConjugations
    {
        public string Word { get; set; }

        public int Group { get; set; }

        public ObservableCollection<ConjugationTense> ConjugationsList { get; set; }

        public ObservableCollection<ConjugationParticiple> Participles { get; set; }
         
        public ObservableCollection<ConjugationIndeclinable> Indeclinables { get; set; }

        /// <summary>
        /// Empties the collections in place and skips unassigned ones, so views bound to them see a
        /// reset; Word and Group are kept.
        /// </summary>
        internal void Clear()
        {
            ConjugationsList?.Clear();
            Participles?.Clear();
            Indeclinables?.Clear();
        }
    }

    public class ConjugationGroups
    {
        public int[] Groups { get; set; }

        public Error Error { get; set; }
    }
}
