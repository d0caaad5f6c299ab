/*
 * Wraps a toolbar layout, holding its SanMenu and a title that is cached and mirrored into the
 * txtToolbarTitle text view.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using IxvaLia.Core.Models;
using IxvaLia.Droid.Pages;
using IxvaLia.Droid.Platform;
using IxvaLia.Droid.Views;

namespace IxvaLia.Droid.Models
{
    public class SanActionBar
    {
        public LinearLayout View;
        string title;

        public SanActionBar(LinearLayout view)
        {
            View = view;
        }

        public SanMenu Menu { get; set; }
        public string Title { get => title;
            // The text view is looked up on every set, and the getter returns the cached string,
            // not the view's current text.
            set { View.FindViewById<TextView>(Resource.Id.txtToolbarTitle).Text = value; title = value; }
        }
    }
}
