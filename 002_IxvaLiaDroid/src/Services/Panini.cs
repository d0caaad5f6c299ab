/*
 * Builds a Declension for a word from a gender code. Only "f" is filled, through the core Panini
 * with the feminine gender. "m", "n" and any other code give a Declension whose DeclDevaList is
 * null.
 */
using System.Collections.ObjectModel;
using IxvaLia.Core.Models;

namespace IxvaLia.Droid.Services
{
    public partial class Panini
    {
        public Declension GetDeclensions(string word, string gender)
        {
            ObservableCollection<DeclDevaList> devaList = null;
            switch (gender)
            {
                case "m":
                    break;
                case "f":
                    devaList = GetFeminineDeclensions(word);
                    break;
                case "n":
                    break;
            }

            var decl = new Declension
            {
                DeclDevaList = devaList,
            };
            return decl;

        }

        /// <summary>
        /// Keeps only the DeclDevaList of the core result.
        /// </summary>
        ObservableCollection<DeclDevaList> GetFeminineDeclensions(string word) => new Core.Services.Panini().GetDeclensions(word, SanGenderLatin.Feminine).DeclDevaList;

    }
}
