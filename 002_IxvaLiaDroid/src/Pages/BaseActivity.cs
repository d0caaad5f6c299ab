/*
 * A generic Android activity base that ties one page object of type PageType to a layout and to
 * the activity lifecycle. OnCreate sets the theme, inflates ViewResourceId, builds the action bar
 * and the subclass menu, and finds views. It then either reuses the page held in CorePageHolder or
 * lets OnSetPage supply one, and tells the page it has launched. Assigning Page calls
 * SetAllEvents, so views must already be found by then. Pause and stop are forwarded to the page,
 * and OnSaveInstanceState parks the page in CorePageHolder for the next OnCreate.
 */
using Android.OS;
using IxvaLia.Core.Models;
using IxvaLia.Core.Pages;
using IxvaLia.Droid.Helpers;
using IxvaLia.Droid.Models;
using IxvaLia.Droid.Platform;
using IxvaLia.Droid.Services;
using NorraZo.Core.Interfaces.Services;
using NorraZo.Core.Services;
using System;
using Xamarin.Essentials;
using DeviceInfo = Xamarin.Essentials.DeviceInfo;

namespace IxvaLia.Droid.Pages {
	public class BaseActivity<PageType> : Android.App.Activity where PageType : BasePage {
		#region Constants
		const string KEY_PAGE = "page";
		#endregion

		protected readonly ILogger Logger = DependencyService.Resolve<ILogger>().GetCurrentClassLogger(true);
		protected readonly IExceptionService ExceptionManager = DependencyService.Resolve<IExceptionService>();

		#region Views
		Android.Widget.ProgressBar LoadingIndicator;
		public Models.SanActionBar ActionBar;
		#endregion

		PageType basePage;

		/// <summary>
		/// Each assignment runs SetAllEvents with the new value, so handlers are attached again
		/// every time a page is set.
		/// </summary>
		public PageType Page
		{
			get => basePage;
			set
			{
				basePage = value;
				SetAllEvents();
			}
		}

		/// <summary>
		/// Subclass constructors set this before OnCreate, because SetContentView reads it there.
		/// </summary>
		protected int ViewResourceId { get; set; }
	

	


		#region Activity life circle events

		/// <summary>
		/// The order matters. CreateMenu relies on ActionBar from CreateActionBar. FindAllViews
		/// must run before the page is set, because the Page setter's SetAllEvents checks
		/// LoadingIndicator.
		/// </summary>
		protected override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);
			Services.Designer.SetTheme(this);
			SetContentView(ViewResourceId);
			CreateActionBar();
			CreateMenu();
			FindAllViews();
			RestoreOrCreatePage(savedInstanceState != null);
			Page?.OnPageLaunched();
		}

		/// <summary>
		/// The held page is reused only on recreation and only when its runtime type is exactly
		/// PageType; a subclass does not match. Otherwise OnSetPage receives default, which is
		/// null.
		/// </summary>
		void RestoreOrCreatePage(bool tryRestore) {
			PageType restoredPage = default(PageType);
			if(tryRestore) {
				if(CorePageHolder.Page?.GetType() == typeof(PageType)) {
					restoredPage = (PageType)CorePageHolder.Page;
				}
			}
			OnSetPage(restoredPage);
		}
		protected override void OnStart() {
			base.OnStart();
		}

		protected virtual void OnSetPage (PageType page) {
			Page = page;
		}

		protected override void OnPause() {
			base.OnPause();
			Core.Services.MessageService.Dispose();
			basePage.OnPageWillClose();
		}
		protected override void OnStop() {
			basePage.OnPageClose();
			base.OnStop();
		}
		protected override void OnDestroy() {
			UnsetAllEvents();
			base.OnDestroy();
		}

		/// <summary>
		/// The page is stored before the base call, so the next OnCreate can find it.
		/// </summary>
		protected override void OnSaveInstanceState(Bundle outState) {
			CorePageHolder.Page = Page;
			base.OnSaveInstanceState(outState);
		}

		#endregion

		#region View realated methods
		/// <summary>
		/// Finds the views.
		/// </summary>
		protected virtual void FindAllViews() {
			// Exceptions are swallowed, so a layout without the indicator leaves LoadingIndicator
			// null, and SetAllEvents then skips the loading subscription.
			try {
				LoadingIndicator = FindViewById<Android.Widget.ProgressBar>(Resource.Id.loadingIndicator);
				// On OS major versions below 5, the spinner's indeterminate drawable is replaced
				// with the loading_rotation resource.
				if(DeviceInfo.Version.Major < 5) {
					LoadingIndicator.IndeterminateDrawable = AndroidX.Core.Content.ContextCompat.GetDrawable(this, Resource.Drawable.loading_rotation);
				}
			} catch {

			}

		}
		protected virtual void SetAllEvents() {
			if (LoadingIndicator != null && Page != null) {
				Page.IsLoadingChanged += OnLoadingChanged;
			}
		}
		protected virtual void UnsetAllEvents() {
			Page.IsLoadingChanged -= OnLoadingChanged;
		}
		/// <summary>
		/// The event may be raised off the UI thread, so the visibility change is posted to it.
		/// True shows the spinner; false makes it Gone, removing it from layout.
		/// </summary>
		void OnLoadingChanged(object sender, bool e) {
			RunOnUiThread(() => {
				LoadingIndicator.Visibility = e ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
			});
		}

		/// <summary>
		/// Creates the action bar.
		/// </summary>
		protected void CreateActionBar() {
			// If the layout has no actionBar view, the exception is swallowed and ActionBar stays
			// null.
			try {
				var aBar = FindViewById<Android.Widget.LinearLayout>(Resource.Id.actionBar);
				ActionBar = new SanActionBar(aBar);
			} catch {

			}
		}

		/// <summary>
		/// Creates the context menu.
		/// </summary>
		/// <param name="menu">Menu.</param>
		protected void CreateContextMenu(SanMenu menu) {
			// For each item, an icon other than -1 selects the image button; otherwise the text
			// button is used if the text is present. Only configured buttons are made visible.
			if(menu != null) {
				if(menu.FirstItem != null) {
					var firstItem = menu.FirstItem;
					if(firstItem.Icon != -1) {
						var imgButton1 = ActionBar.View.FindViewById<Android.Widget.ImageButton>(Resource.Id.imgBtn1);
						imgButton1.SetImageResource(firstItem.Icon);
						imgButton1.Click += (s, e) => {
							firstItem.FireMenuItemClicked();

						};
						imgButton1.Visibility = Android.Views.ViewStates.Visible;
					} else {
						if(!string.IsNullOrWhiteSpace(firstItem.Text)) {
							var button1 = ActionBar.View.FindViewById<Android.Widget.Button>(Resource.Id.btn1);
							button1.Text = firstItem.Text;
							button1.Click += (s, e) => {
								firstItem.FireMenuItemClicked();
							};
							button1.Visibility = Android.Views.ViewStates.Visible;
						}
					}
				}
				if(menu.SecondItem != null) {
					var secondItem = menu.SecondItem;
					if(secondItem.Icon != -1) {
						var imgButton2 = ActionBar.View.FindViewById<Android.Widget.ImageButton>(Resource.Id.imgBtn2);
						imgButton2.SetImageResource(secondItem.Icon);
						imgButton2.Click += (s, e) => {
							secondItem.FireMenuItemClicked();
						};
						imgButton2.Visibility = Android.Views.ViewStates.Visible;
						// Only a second item that starts with an icon follows later icon changes;
						// the handler re-reads menu.SecondItem.Icon on each change.
						menu.SecondItem.IconChanged += (s, e) => {
							ActionBar.View.FindViewById<Android.Widget.ImageButton>(Resource.Id.imgBtn2).SetImageResource(menu.SecondItem.Icon);
						};
					} else {
						if(!string.IsNullOrEmpty(secondItem.Text)) {
							var button2 = ActionBar.View.FindViewById<Android.Widget.Button>(Resource.Id.btn2);
							button2.Text = secondItem.Text;
							button2.Click += (s, e) => {
								secondItem.FireMenuItemClicked();

							};
							button2.Visibility = Android.Views.ViewStates.Visible;
						}
					}
				}
			}
			// The menu is stored even when null.
			ActionBar.Menu = menu;
		}

		/// <summary>
		/// Subclass hook, called after CreateActionBar so that CreateContextMenu can reach
		/// ActionBar.
		/// </summary>
		protected virtual void CreateMenu() {

		}
		/// <summary>
		/// This request code runs ShareServiceExtension's pending CompleteAction instead of the
		/// base handling; every other code goes to the base class.
		/// </summary>
		protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Android.App.Result resultCode, Android.Content.Intent data) {
			if(requestCode == ShareServiceExtension.POP_TO_ROOT_ON_RESULT) {
				ShareServiceExtension.CompleteAction?.Invoke();
			} else {
				base.OnActivityResult(requestCode, resultCode, data);
			}
		}

		#endregion
	}
}
