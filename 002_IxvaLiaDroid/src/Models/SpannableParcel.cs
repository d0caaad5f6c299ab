/*
 * Carries styled text across a Parcel: WriteToParcel delegates to TextUtils, and the exported
 * static CREATOR field supplies Helpers.SpannableCreator for reading it back.
 */
using Android.OS;
using Android.Runtime;
using Android.Text;
using Java.Lang;

namespace IxvaLia.Droid.Models
{
    public class SpannableParcel : Object, IParcelable
    {
        public ISpannable FormattedText { get; set; }

        /// <summary>
        /// The parameterless constructor leaves FormattedText null.
        /// </summary>
        public SpannableParcel() { }

        public SpannableParcel(ISpannable formattedText)
        {
            FormattedText = formattedText;
        }

        public int DescribeContents()
        {
            // Zero flags no special contents, such as file descriptors, in the parcel.
            return 0;
        }

        public void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags)
        {
            TextUtils.WriteToParcel(FormattedText, dest, flags);
        }

        [Java.Interop.ExportField("CREATOR")]
        public static Helpers.SpannableCreator GetCreator()
        {
            return new Helpers.SpannableCreator();
        }
    }
}
