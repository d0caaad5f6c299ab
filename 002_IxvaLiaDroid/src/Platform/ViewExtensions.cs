/*
 * Extension shorthands for setting a view's visibility and for reading the resource id that a
 * theme attribute refers to.
 */
using Android.Content;
using Android.Views;

namespace IxvaLia.Droid.Platform
{
    public static class ViewExtensions
    {
        public static void Visible(this View view)
        {
            view.Visibility = ViewStates.Visible;
        }

        public static void Invisible(this View view)
        {
            view.Visibility = ViewStates.Invisible;
        }

        public static void Gone(this View view)
        {
            view.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Returns 0 when the attribute does not refer to a resource. The styled attributes are
        /// recycled after the id is read.
        /// </summary>
        public static int GetDrawableFromThemeAttribute(this Context context, int resourceId)
        {
            int[] attributes = new[] { resourceId };
            var item = context.ObtainStyledAttributes(attributes);

            int id = item.GetResourceId(0, 0);
            item.Recycle();
            return id;
        }
    }
}
