/*
 * Base activity that pages derive from, providing a custom action bar, a single tracked toast, a
 * loading line and a no-connection overlay. OnCreate reads the no-connection flag from a saved
 * bundle, applies the theme, takes the load colour from it and logs the page. A derived page calls
 * CreateActionBar after inflating a layout that contains actionMenu, then CreateContextMenu to
 * fill up to two menu slots. AddNoConnectionView places an overlay below the action bar inside
 * MainRelative, and setting ShownNoConnection to false removes it. IsLoading paints the loadbar
 * view in the load colour or in transparent.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using IxvaLia.Core.Pages;
using DependencyService = NorraZo.Core.Services.DependencyService;
using JavaException = Java.Lang.Exception;
using IxvaLia.Droid.Models;
using ILogger = NorraZo.Core.Interfaces.Services.ILogger;
using IxvaLia.Core.Models;

namespace IxvaLia.Droid.Pages
{
    /// <summary>
    /// App base page, used to reduce some basic properties and functionality
    /// </summary>
    public class BaseActivityOld : Activity
    {

        //public
        public SanActionBar ActionBar { get; set; }

        //fields
        public Toast toast;
        /// <summary>
        /// Assigned by derived pages. IsLoading only recolours it when it is non-null.
        /// </summary>
        public View loadbar;
        private Color loadColor;
        //If set, prevents app from opening two no connection windows
        private bool shownNoConnection = false;
        /// <summary>
        /// Setting true only records the flag, because AddNoConnectionView adds the overlay itself.
        /// Setting false also removes the overlay from MainRelative when both views exist. Before a
        /// layout is set, FindViewById returns null, so the restore in OnCreate removes nothing.
        /// </summary>
        public bool ShownNoConnection
        {
            get { return shownNoConnection; }
            set
            {
                shownNoConnection = value;
                if (!value)
                {
                    //Removes the No connection view
                    RelativeLayout mainRelative = FindViewById<RelativeLayout>(Resource.Id.MainRelative);

                    if (mainRelative != null)
                    {
                        View noconView = mainRelative.FindViewById<View>(Resource.Id.noConnectionView);

                        if (noconView != null)
                            mainRelative.RemoveView(noconView);
                    }
                }
            }
        }
        private bool isLoading = false;
        public bool IsLoading
        {
            get { return isLoading; }
            // The colour change is posted to the UI thread, so the setter may be called from a
            // background thread. The field is updated at once, while the colour is applied later.
            set
            {
                if (loadbar != null)
                    RunOnUiThread(() =>
                    {
                        // loadColor is only set in OnCreate, so calls before that paint the
                        // default colour.
                        loadbar.SetBackgroundColor(value == false ? Color.Transparent : loadColor);
                    });

                isLoading = value;
            }
        }

        //Logging
        protected readonly ILogger Logger = DependencyService.Resolve<ILogger>().GetCurrentClassLogger(true);
        /// <summary>
        /// Both the logger and this service are resolved in field initializers when the activity is
        /// constructed. Their registrations must therefore exist before any page is created.
        /// </summary>
        protected readonly NorraZo.Core.Interfaces.Services.IExceptionService ExceptionManager = DependencyService.Resolve<NorraZo.Core.Interfaces.Services.IExceptionService>();

        //----------------------------------
        //Functions

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            //Bundle reading
            if (savedInstanceState != null)
                ShownNoConnection = savedInstanceState.GetBoolean("shownNoConnection", false);

            //Setting the app theme
            Services.Designer.SetTheme(this);

            //Loadcolor generating
            loadColor = Droid.Services.Designer.Theme.LoadLineColor;

            //Logging
            Logger.Info("Page pushed: " + this.GetType().Name);

        }

        //---
        //Labels

        /// <summary>
        /// Hides the toast
        /// </summary>
        public void HideToast()
        {
            // Only the most recent toast is tracked, so only that one can be cancelled.
            if (toast != null) toast.Cancel();
        }

        /// <summary>
        /// Shows toast on screen
        /// </summary>
        public void ShowToast(string message)
        {
            // Defaults to the long duration.
            ShowToast(message, ToastLength.Long);
        }

        /// <summary>
        /// Shows toast on screen
        /// </summary>
        public void ShowToast(string message, ToastLength length)
        {
            // Cancelling the previous toast keeps repeated messages from queuing behind each
            // other.
            if (toast != null) toast.Cancel();
            toast = Toast.MakeText(this, message, length);
            toast.Show();
        }

        /// <summary>
        /// Looks up actionMenu in the given activity's layout, so SetContentView must already have
        /// run.
        /// </summary>
        internal void CreateActionBar(Activity activity)
        {
            //Action bar
            var actionBar = activity.FindViewById<LinearLayout>(Resource.Id.actionMenu);
            ActionBar = new SanActionBar(actionBar);
        }

        /// <summary>
        /// Requires CreateActionBar first, since every lookup goes through ActionBar.View. For each
        /// item, an icon other than -1 takes precedence over text. The first item's text must not
        /// be blank, and the second item's text must only be non-empty. Slots that are left out
        /// keep their layout visibility. The menu is stored even when it is null.
        /// </summary>
        public void CreateContextMenu(SanMenu menu)
        {
            //Setting the menu items
            if (menu != null)
            {
                if (menu.FirstItem != null)
                {
                    var firstItem = menu.FirstItem;

                    if (firstItem.Icon != -1)
                    {
                        //Image
                        ImageButton imageMenu = ActionBar.View.FindViewById<ImageButton>(Resource.Id.Menu1Icon);
                        imageMenu.SetImageResource(firstItem.Icon);
                        imageMenu.Click += (s, e) => { firstItem.FireMenuItemClicked(); };
                        imageMenu.Visibility = ViewStates.Visible;
                    }
                    else if (!string.IsNullOrWhiteSpace(firstItem.Text))
                    {
                        //Text
                        Button textMenu = ActionBar.View.FindViewById<Button>(Resource.Id.Menu1Text);
                        textMenu.Text = firstItem.Text;
                        textMenu.Click += (s, e) => { firstItem.FireMenuItemClicked(); };
                        textMenu.Visibility = ViewStates.Visible;
                    }
                }

                if (menu.SecondItem != null)
                {
                    var secondItem = menu.SecondItem;

                    if (secondItem.Icon != -1)
                    {
                        ImageButton imageMenu = ActionBar.View.FindViewById<ImageButton>(Resource.Id.Menu2Icon);
                        imageMenu.SetImageResource(secondItem.Icon);
                        imageMenu.Click += (s, e) => { secondItem.FireMenuItemClicked(); };
                        imageMenu.Visibility = ViewStates.Visible;

                        // Subscribed only when the second item starts with an icon. It re-finds
                        // Menu2Icon and applies the new icon each time the item reports a change.
                        menu.SecondItem.IconChanged += (s, e) =>
                        {
                            ImageButton btn = ActionBar.View.FindViewById<ImageButton>(Resource.Id.Menu2Icon);
                            btn.SetImageResource(menu.SecondItem.Icon);
                        };
                    }
                    else if (!string.IsNullOrEmpty(secondItem.Text))
                    {
                        Button textMenu = ActionBar.View.FindViewById<Button>(Resource.Id.Menu2Text);
                        textMenu.Text = secondItem.Text;
                        textMenu.Click += (s, e) => { secondItem.FireMenuItemClicked(); };
                        textMenu.Visibility = ViewStates.Visible;
                    }
                }
            }
            ActionBar.Menu = menu;
        }

        /// <summary>
        /// Runs on the UI thread, so it can be called from background callbacks. It marks the
        /// overlay as shown and clears the loading line. It only inflates the overlay when no
        /// noConnectionView exists yet, so repeated calls do not stack copies.
        /// </summary>
        public void AddNoConnectionView(Action reloadAction)
        {
            this.RunOnUiThread(() =>
            {
                ShownNoConnection = true;

                //Clearning away loading
                IsLoading = false;

                View noconView = FindViewById(Resource.Id.noConnectionView);

                if (noconView == null)
                {
                    //Inflate the slide in
                    RelativeLayout mainRelative = FindViewById<RelativeLayout>(Resource.Id.MainRelative);
                    // Inflated without a parent, because the layout params are supplied when it is
                    // added to MainRelative.
                    noconView = LayoutInflater.Inflate(Resource.Layout.noconnection, null);

                    Button button = noconView.FindViewById<Button>(Resource.Id.ReloadButton);
                    button.Click += (s, e) =>
                    {
                        // Clearing the flag first removes the overlay. The reload action can then
                        // call AddNoConnectionView again to add a fresh one if it fails.
                        ShownNoConnection = false;
                        reloadAction.Invoke();
                    };

                    RelativeLayout.LayoutParams param = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                    // Placing the overlay below actionMenu keeps the action bar visible and usable
                    // while the overlay fills the rest of the screen.
                    param.AddRule(LayoutRules.Below, Resource.Id.actionMenu);

                    mainRelative.AddView(noconView, param);
                }
            });
        }
    }
}
