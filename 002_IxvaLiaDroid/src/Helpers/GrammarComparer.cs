/*
 * Equality comparer for Grammar. It compares a different set of fields depending on whether the
 * first item is flagged as a noun or as a verb. Hashing uses the lower-cased ToString text.
 */
using System.Collections.Generic;
using IxvaLia.Core.Models;

namespace IxvaLia.Droid.Helpers
{
    public class GrammarComparer : IEqualityComparer<Grammar>
    {
        public bool Equals(Grammar x, Grammar y)
        {
            // Only the flags of x choose the branch, and the noun branch wins when both are "1".
            // An x flagged neither way is never equal to anything, not even itself.
            if (x.Noun == "1")
            {
                // Nouns match on base word, part, gender, case and description, and y must carry
                // the same Noun flag.
                if ((x.BaseWord.Equals(y.BaseWord) && x.Noun.Equals(y.Noun) && x.Part.Equals(y.Part) 
                    && x.Gender.Equals(y.Gender) && x.Caze.Equals(y.Caze) && x.GrammarDescription.Equals(y.GrammarDescription)))
                {
                    return true;
                }
            }
            else if (x.Verb == "1")
            {
                // Verbs first match on base word, Verb flag and part, then on class, tense, voice,
                // person and description.
                if (x.BaseWord.Equals(y.BaseWord) && x.Verb.Equals(y.Verb) && x.Part.Equals(y.Part))
                {
                    if (x.Clazz.Equals(y.Clazz) && x.Tense.Equals(y.Tense) && x.Voice.Equals(y.Voice) && x.Person.Equals(y.Person) && x.GrammarDescription.Equals(y.GrammarDescription))
                    {
                        return true;
                    }    
                }
            }

            return false;
        }

        public int GetHashCode(Grammar obj)
        {
            return obj.ToString().ToLower().GetHashCode();
        }
    }
    
}
