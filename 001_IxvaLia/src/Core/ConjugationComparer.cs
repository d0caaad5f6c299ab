/*
 * Treats two ConjDevaList items as equal when class, tense, voice, person and the three number
 * forms all match, for any collection or LINQ call that takes an IEqualityComparer.
 */
using System;
using System.Collections.Generic;
using IxvaLia.Core.Models;

namespace IxvaLia.Core
{
    public class ConjugationComparer : IEqualityComparer<ConjDevaList>
    {
        public bool Equals(ConjDevaList x, ConjDevaList y)
        {
            // Each field is compared through x's value, so x and its seven fields must be
            // non-null.
            if (x.Clas.Equals(y.Clas)
                && x.Tense.Equals(y.Tense)
                && x.Voice.Equals(y.Voice)
                && x.Person.Equals(y.Person)
                && x.Singular.Equals(y.Singular)
                && x.Dual.Equals(y.Dual)
                && x.Plural.Equals(y.Plural))
            {
                return true;
            }

            return false;
        }

        public int GetHashCode(ConjDevaList obj)
        {
            // The hash comes from ToString, so items this comparer calls equal must render to the
            // same text apart from case, or hash sets and Distinct may keep both.
            return obj.ToString().ToLower().GetHashCode();
        }
    }
}
