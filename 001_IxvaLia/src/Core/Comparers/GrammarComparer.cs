/*
 * Compares Grammar records field by field and picks the fields by part of speech. If x has Noun
 * "1" the noun fields are matched; otherwise, if x has Verb "1", the verb fields are matched; any
 * other record is reported unequal.
 */
using System;
using System.Collections.Generic;
using IxvaLia.Core.Models;

namespace IxvaLia.Core.Comparers
{
    public class GrammarComparer : IEqualityComparer<Grammar>
    {
        public bool Equals(Grammar x, Grammar y)
        {
            // The branch is chosen from x alone, but Noun is compared as well, so y must also
            // carry "1". Example: x.Noun "1" and y.Noun "0" gives false.
            if (x.Noun == "1")
            {
                if (x.BaseWord.Equals(y.BaseWord) &&
                   x.Noun.Equals(y.Noun) &&
                   x.Part.Equals(y.Part) &&
                   x.Gender.Equals(y.Gender) &&
                   x.Caze.Equals(y.Caze) &&
                   x.GrammarDescription.Equals(y.GrammarDescription))
                {
                    return true;
                }
            }
            else if (x.Verb == "1")
            {
                if (x.BaseWord.Equals(y.BaseWord) &&
                   x.Verb.Equals(y.Verb) &&
                   x.Part.Equals(y.Part))
                {
                    if (x.Clazz.Equals(y.Clazz) &&
                   x.Tense.Equals(y.Tense) &&
                   x.Voice.Equals(y.Voice) &&
                   x.Person.Equals(y.Person) &&
                   x.GrammarDescription.Equals(y.GrammarDescription))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public int GetHashCode(Grammar obj)
        {
            // Grammar does not override ToString, so every instance hashes the type name to the
            // same value and hash sets decide entirely through Equals.
            return obj.ToString().ToLower().GetHashCode();
        }
    }
}
