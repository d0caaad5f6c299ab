/*
 * Shows the about screen: OnCreate inflates the layout and builds an AboutPage, which supplies the
 * texts, recipients and link, then wires the mail icon, the version label and the web link.
 * OnStart logs a page-shown event and fills the years label from the AboutPage each time the
 * screen becomes visible. Touching the mail icon shrinks it, starts a send intent and scales it
 * back. Tapping the web text opens the AboutPage link with a view intent.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using IxvaLia.Core.Pages;
using JavaException = Java.Lang.Exception;

namespace IxvaLia.Droid.Pages
{
    [Activity( Exported = false )]
    public class AboutActivity : BaseActivityOld, IxvaLia.Core.Interfaces.PageExtensions.IAboutPageExtension
    {
        private AboutPage page;
        private TextView txtYears;

        protected override void OnCreate( Bundle savedInstanceState )
        {
            base.OnCreate( savedInstanceState );
            IxvaLia.Droid.Services.Designer.SetTheme( this );
            SetContentView( Resource.Layout.aboutPage );

            //Setting the logic
            page = new AboutPage();

            // Runs after SetContentView because CreateActionBar looks up actionMenu in the
            // inflated layout. ActionBar stays null until this call, so the title can only be set
            // after it.
            CreateActionBar( this );
            ActionBar.Title = "About us";

            SetContacts();
            SetAppVersion();
            SetWebLink();

            // Looked up here because OnStart, which runs after OnCreate, writes to it.
            txtYears = FindViewById<TextView>( Resource.Id.titleYears );
        }

        protected override void OnStart()
        {
            base.OnStart();

            IxvaLia.Core.Services.EventAnalyst.TrackEvent( SanEvents.SwitchPagePageShown, null );

            // Assigned on every start, not once in OnCreate, so the label is refreshed whenever
            // the screen returns.
            txtYears.Text = page.Years;
        }

        private void SetWebLink()
        {
            var txtWeb = FindViewById<TextView>( Resource.Id.txtSanClubWeb );
            txtWeb.Click += ( s, e ) =>
            {
                //Отваря линка (автоматично линкът ще отвори приложението, ако е инсталиранo)
                OpenFBLink( page.SanClubLink );
                IxvaLia.Core.Services.EventAnalyst.TrackEvent( SanEvents.Aboutus_FBLink_Clicked, null );
            };
        }

        private void SetContacts()
        {
            var icnMail = FindViewById<ImageView>( Resource.Id.icnMail );

            var mailIcon = Droid.Services.Designer.Theme.MailIcon;
            icnMail.SetImageResource( mailIcon );

            icnMail.Touch += EmailIcon_Touched;
        }

        void EmailIcon_Touched( object sender, View.TouchEventArgs e )
        {
            // Touch fires for down, move and up events. Reacting only to Up sends a single intent
            // per gesture.
            if ( e.Event.Action == MotionEventActions.Up )
            {
                SendEmail( sender, page.Addresants, page.MailSubject, page.NoMailAppError );
            }
        }

        /// <summary>
        /// Builds a send intent with the recipients and subject. The icon shrinks to 88% over 50
        /// ms, and the intent is only started in the animation's end action. If no activity can
        /// handle the intent, the toast with noAppError is shown. The scale is restored over 80 ms
        /// in both cases.
        /// </summary>
        public void SendEmail( object sender, string[] addresses, string subject, string noAppError )
        {
            var emailIntent = new Intent( Intent.ActionSend );
            emailIntent.PutExtra( Intent.ExtraEmail, addresses );
            emailIntent.PutExtra( Intent.ExtraSubject, subject );

            // The rfc822 MIME type limits the handlers to apps that accept email messages.
            emailIntent.SetType( "message/rfc822" );

            (sender as View).Animate().ScaleX( 0.88f ).ScaleY( 0.88f ).SetDuration( 50 ).WithEndAction( new Java.Lang.Runnable( () =>
            {
                try
                {
                    StartActivity( emailIntent );
                }
                catch ( Android.Content.ActivityNotFoundException ex )
                {
                    ShowToast( noAppError );
                }

                (sender as View).Animate().ScaleX( 1f ).ScaleY( 1f ).SetDuration( 80 );
            } ) );
        }

        public void OpenFBLink( string link )
        {
            var uri = Android.Net.Uri.Parse( link );
            var intent = new Intent( Intent.ActionView, uri );

            this.StartActivity( intent );
        }

        /// <summary>
        /// Reads VersionName from the package info of the application context. Flags of 0 request
        /// no extra data. A VersionName of "1.2" shows as "AppVersion: 1.2".
        /// </summary>
        public void SetAppVersion()
        {
            //Getting version
            TextView txtAppVersion = FindViewById<TextView>( Resource.Id.txtAppVersion );
            var context = Android.App.Application.Context.ApplicationContext;
            var pm = context.PackageManager;
            var info = pm.GetPackageInfo( context.PackageName, 0 );

            string version = info.VersionName;

            txtAppVersion.Text = "AppVersion: " + version;
        }
    }
}
