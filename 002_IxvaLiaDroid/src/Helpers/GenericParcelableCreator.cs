/*
 * A parcelable creator that hands each Parcel to a function supplied at construction and returns
 * that function's result.
 */
using System;
using Android.OS;
using Java.Lang;

namespace IxvaLia.Droid.Helpers
{
    public class GenericParcelableCreator<T> : Java.Lang.Object, IParcelableCreator
        where T : Java.Lang.Object, new()
    {
        private readonly Func<Parcel, T> _createFunc;

        public GenericParcelableCreator(Func<Parcel, T> createFromParcelFunc)
        {
            _createFunc = createFromParcelFunc;
        }

        public Java.Lang.Object CreateFromParcel(Parcel parcel)
        {
            return _createFunc(parcel);
        }

        public Java.Lang.Object[] NewArray(int size)
        {
            // The array is allocated as T[], so its elements have the type the function returns;
            // C# array covariance lets it pass as Java.Lang.Object[].
            return new T[size];
        }
    }
}
