/*
 * A parcelable creator that reads text with the platform's CharSequenceCreator, casts it to
 * SpannableString and wraps it in SpannableParcel.
 */
using System;
using Android.Text;
using IxvaLia.Droid.Models;
using Java.Lang;
namespace IxvaLia.Droid.Helpers
{
    public class SpannableCreator : Java.Lang.Object, Android.OS.IParcelableCreator
    {
        public Java.Lang.Object CreateFromParcel(Android.OS.Parcel source)
        {
            // The cast assumes the parcelled text was written as a SpannableString, so its spans
            // come back with it.
            return new SpannableParcel((Android.Text.SpannableString)(Android.Text.TextUtils.CharSequenceCreator.CreateFromParcel(source)));
        }

        public Java.Lang.Object[] NewArray(int size)
        {
            return new Java.Lang.Object[size];
        }
    }
}
