/*
 * Shows dictionary articles for one word. Its page is either reused from a saved state or built
 * from intent extras. The activity listens to the page's load events and renders origin forms and
 * translations as clickable styled text. Tapping a form or a referenced word opens a new instance
 * of this same activity. The action bar's text item opens a dialog for choosing a gender or verb
 * group to conjugate, and its icon item opens a link. Scroll position and dialog visibility
 * survive recreation through the instance-state bundle.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using IxvaLia.Core.Pages;
using IxvaLia.Droid.Platform;
using IxvaLia.Droid.Services;
using System;
using System.Linq;

namespace IxvaLia.Droid.Pages {

	[Android.App.Activity(Label = "IxvaLia", Exported = false)]
	public class WordArticlesActivity : BaseActivity<WordArticlesPage> {

		TextView txtOriginForms { get; set; }
		TextView txtTranslations { get; set; }
		TextView txtNoTranslations { get; set; }
		ScrollView scrlView { get; set; }
		Button btnRetry;
		Android.App.Dialog dialog;
		EventHandler verbGroupsLoaded;
		/// <summary>
		/// The layout id must be set here, before the base OnCreate inflates it.
		/// </summary>
		public WordArticlesActivity() : base() {
			ViewResourceId = Resource.Layout.WordArticles;
		}

		/// <summary>
		/// By now base.OnCreate has set Page. A load status that is already set, as on a reused
		/// page, is rendered at once, and then loading is started.
		/// </summary>
		protected override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);
			if(Core.Settings.IsAnyDictionary) {
				if(Page.LoadArticlesStatus != null) {
					OnTranslationsLoaded();
				}
				if(Page.LoadOriginFormsStatus != null) {
					OnOriginFormsLoaded();
				}
				Page.LoadFormsAndTranslations();
			} else {
				txtNoTranslations.Visible();
				txtTranslations.Gone();
				txtNoTranslations.Text = Page.NoDictionariesSelectedString;
			}
			// The scroll is posted so it runs after layout, when the content height is known. The
			// dialog is reopened only if OnSaveInstanceState flagged it.
			if (savedInstanceState != null) {
				var scrollY = savedInstanceState.GetInt("scrollY", 0);
				scrlView.Post(new Java.Lang.Runnable(() => {
					scrlView.ScrollTo(0, scrollY);
				}));
				if(savedInstanceState.ContainsKey("IsDialogShown")) {
					ShowConjugationMenu();
				}
			}
			// Text is shown 2 sp above the setting; for example, a setting of 16 gives 18 sp.
			int fontSize = Core.Settings.FontSize + 2;
			txtTranslations.SetTextSize(Android.Util.ComplexUnitType.Sp, fontSize);
			txtOriginForms.SetTextSize(Android.Util.ComplexUnitType.Sp, fontSize);
			txtNoTranslations.SetTextSize(Android.Util.ComplexUnitType.Sp, fontSize);
		}

		/// <summary>
		/// A non-null page is a restored one and is used as is. Otherwise the page is built from
		/// the extras.
		/// </summary>
		protected override void OnSetPage(WordArticlesPage page) {
			if(page != null) {
				base.OnSetPage(page);
				return;
			}
			string name = Intent.GetStringExtra("name");
			string searchedWord = Intent.GetStringExtra("searchedWord");
			string idS = Intent.GetStringExtra("id");
			bool random = Intent.GetBooleanExtra("random", false);
			// An id of -1 means no id was given. TryParse writes 0 on failure, so "42" gives 42, a
			// missing value gives -1, and "x" gives 0.
			int id = -1;
			if(!string.IsNullOrWhiteSpace(idS)) {
				int.TryParse(idS, out id);
			}
			// A random request ignores the name, searchedWord and id extras.
			if(random) {
				Page = new WordArticlesPage(true);
			} else {
				Page = new WordArticlesPage(id, name, searchedWord);
			}

			ActionBar.Title = Page.Title;
		}
		/// <summary>
		/// These views are found before the page is set, so SetAllEvents can hook btnRetry.
		/// </summary>
		protected override void FindAllViews() {
			base.FindAllViews();
			txtOriginForms = FindViewById<TextView>(Resource.Id.txtOriginForms);
			txtTranslations = FindViewById<TextView>(Resource.Id.textView1);
			txtNoTranslations = FindViewById<TextView>(Resource.Id.txtNoTranslations);
			btnRetry = FindViewById<Button>(Resource.Id.btnRetry);
			scrlView = FindViewById<ScrollView>(Resource.Id.scrlView);
		}
		/// <summary>
		/// The page raises its load events off the UI thread, so rendering is posted back to it.
		/// </summary>
		protected override void SetAllEvents() {
			base.SetAllEvents();
			Page.OriginFormsLoaded += (s, e) => {
				RunOnUiThread(() => {
					OnOriginFormsLoaded();
				});
			};
			Page.TranslationsLoaded += (s, e) => {
				RunOnUiThread(() => {
					OnTranslationsLoaded();
				});
			};
			// Retry hides itself and reloads both forms and translations; a failed load shows it
			// again.
			btnRetry.Click += (s, e) => {
				btnRetry.Visibility = ViewStates.Gone;
				Page.LoadFormsAndTranslations();
			};
			// Word references open a new instance of this activity only in the Pro version. The
			// word is converted to Devanagari first when that script is preferred.
			Page.RedirectWordAction = (string word) => {
				if(Core.Services.VersionManager.VersionType == SanVersionType.Pro) {
					Intent intent = new Intent(this, typeof(WordArticlesActivity));
					if(Core.Settings.PreferableScript == SanskritScript.Devanagari) {
						word = NorraZo.Core.Services.TextServices.ToDevanagari(word);
					}
					intent.PutExtra("name", word);
					StartActivity(intent);
				} else {
					Core.Services.MessageService.ShowMessage("Word references available in IxvaLia Pro");
				}
			};
		}
		protected override void CreateMenu() {
			Core.Models.SanMenu menu = new Core.Models.SanMenu
			{
				FirstItem = new Core.Models.MenuItem { Text = "-अ" },
				SecondItem = new Core.Models.MenuItem { Icon = Designer.Theme.LinkIcon }
			};
			menu.FirstItem.MenuItemClicked += (s, e) => {
				ShowConjugationMenu();
			};
			menu.SecondItem.MenuItemClicked += (s, e) => {
				OnLinkClick();
			};
			CreateContextMenu(menu);
		}

		/// <summary>
		/// The dialog flag is written only while the dialog is showing; OnCreate tests only that
		/// the key exists.
		/// </summary>
		protected override void OnSaveInstanceState(Bundle outState) {
			base.OnSaveInstanceState(outState);
			int scrollY = scrlView.ScrollY;
			outState.PutInt("scrollY", scrollY);
			if(dialog != null) {
				if(dialog.IsShowing) {
					outState.PutBoolean("IsDialogShown", true);
				}
			}
		}
		/// <summary>
		/// Any status other than Finished offers retry. The no-articles message is centered.
		/// LinkMovementMethod is needed for the clickable spans to receive taps.
		/// </summary>
		void OnTranslationsLoaded() {
			Logger.Info("OnTranslationsLoaded");
			if(Page.LoadArticlesStatus == Core.Pages.BasePage.LoadStatus.Finished) {
				if(Page.AttributedTranslations.Text == Page.NoArticlesFoundString.Text) {
					txtTranslations.Gravity = GravityFlags.CenterHorizontal;
				}
				var builder = Designer.GetColoredTranslations(Page.AttributedTranslations, OnWordClick);
				Logger.Info("Setting attributed translations to TextView");
				txtTranslations.TextFormatted = builder;
				txtTranslations.MovementMethod = new LinkMovementMethod();
				txtTranslations.Visible();
				ActionBar.Title = Page.Title;
			} else {
				btnRetry.Visible();
			}
		}


		/// <summary>
		/// A selection bound of -1 means the tap hit no span. Otherwise the start offset is passed
		/// to the page.
		/// </summary>
		void OnWordClick(View view) {
			var textView = view as TextView;
			if(textView.SelectionStart == -1 || textView.SelectionEnd == -1) {
				return;
			}
			Page.OnWordClick(textView.SelectionStart);
		}
		void OnOriginFormsLoaded() {
			Logger.Info("OnOriginFormsLoaded");
			if(Page.LoadOriginFormsStatus == Core.Pages.BasePage.LoadStatus.Finished) {
				// A null or empty list hides the forms view.
				if(Page.OriginForms?.Count > 0) {
					txtOriginForms.Visible();
					var builder = Designer.GetStyledOriginForms(Page.OriginForms, StartBaseFormsTransTask);
					Logger.Info("Setting origin forms to TextView");
					txtOriginForms.TextFormatted = builder;
					txtOriginForms.MovementMethod = new LinkMovementMethod();
				} else {
					txtOriginForms.Gone();
				}
			} else {
				btnRetry.Visible();
			}
		}

		/// <summary>
		/// The tapped span's text is cleaned of spaces, newlines and the √ sign; for example, "√
		/// gam\n" becomes "gam". It is compared with the current word in the preferred script, and
		/// a match opens nothing.
		/// </summary>
		void StartBaseFormsTransTask(View s) {
			var txtOriginForms = s as TextView;
			string allText = txtOriginForms.Text;
			if(txtOriginForms.SelectionStart == -1 || txtOriginForms.SelectionEnd == -1) {
				return;
			}
			string name = allText.Substring(txtOriginForms.SelectionStart, txtOriginForms.SelectionEnd - txtOriginForms.SelectionStart)
				.Replace(" ", "")
				.Replace("\n", "")
				.Replace("√", "");
			// do nothing if clicked on same word
			if((Core.Settings.PreferableScript == SanskritScript.Latin && name.Equals(NorraZo.Core.Services.TextServices.ToTranscription(Page.WordName)))
				|| (Core.Settings.PreferableScript == SanskritScript.Devanagari && name.Equals(Page.WordName))) {
				return;
			}
			// When Devanagari is preferred, the cleaned name is converted to Devanagari before the
			// new activity starts.
			string scriptName = Core.Settings.PreferableScript == SanskritScript.Latin ? name : NorraZo.Core.Services.TextServices.ToDevanagari(name);
			Intent intent = new Intent(this, typeof(WordArticlesActivity));
			intent.PutExtra("name", scriptName);
			StartActivity(intent);
		}

		/// <summary>
		/// A word with no name opens no dialog. Any earlier dialog is dismissed, so only one exists
		/// at a time.
		/// </summary>
		void ShowConjugationMenu() {
			Core.Services.MessageService.Dispose();
			string name = Page.WordName;
			if(string.IsNullOrEmpty(name)) {
				return;
			}
			// One intent is shared by every button. Each handler adds its extras, starts the
			// activity, then removes or restores them, so the next tap starts from the base name
			// alone.
			Intent intent = new Intent(this, typeof(ConjugationPage));
			intent.PutExtra("name", name);
			if(dialog != null) {
				dialog.Dismiss();
				dialog = null;
			}
			dialog = new Android.App.Dialog(this);
			dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
			var view = LayoutInflater.Inflate(Resource.Layout.ConjugationTypeMenu, null);
			Button btnConjMasculineGender = view.FindViewById<Button>(Resource.Id.btnMasculineGenderConjugation);
			Button btnConjFeminineGender = view.FindViewById<Button>(Resource.Id.btnFeminineGenderConjugation);
			Button btnConjNeuterGender = view.FindViewById<Button>(Resource.Id.btnNeuterGenderConjugation);

			Button btnGroup1 = view.FindViewById<Button>(Resource.Id.btnConjGroup1);
			Button btnGroup2 = view.FindViewById<Button>(Resource.Id.btnConjGroup2);
			Button btnGroup3 = view.FindViewById<Button>(Resource.Id.btnConjGroup3);
			Button btnGroup4 = view.FindViewById<Button>(Resource.Id.btnConjGroup4);
			Button btnGroup5 = view.FindViewById<Button>(Resource.Id.btnConjGroup5);
			Button btnGroup6 = view.FindViewById<Button>(Resource.Id.btnConjGroup6);
			Button btnGroup7 = view.FindViewById<Button>(Resource.Id.btnConjGroup7);
			Button btnGroup8 = view.FindViewById<Button>(Resource.Id.btnConjGroup8);
			Button btnGroup9 = view.FindViewById<Button>(Resource.Id.btnConjGroup9);
			Button btnGroup10 = view.FindViewById<Button>(Resource.Id.btnConjGroup10);

			btnConjMasculineGender.Click += (s, e) => {
				intent.PutExtra("gender", "m");
				StartActivity(intent);
				intent.RemoveExtra("gender");
			};
			btnConjFeminineGender.Click += (s, e) => {
				intent.PutExtra("gender", "f");
				// When the translations contain "f(ई" and the word ends in short a, the feminine
				// launch uses the name with "ी" appended. The original name is put back
				// afterwards.
				if(txtTranslations.Text.Contains("f(ई") && Core.Services.TextService.IsEndsOnShortA(name)) {
					var newname = name + "ी";
					intent.PutExtra("name", newname);
				}
				StartActivity(intent);
				intent.RemoveExtra("gender");
				intent.PutExtra("name", name);
			};
			btnConjNeuterGender.Click += (s, e) => {
				intent.PutExtra("gender", "n");
				StartActivity(intent);
				intent.RemoveExtra("gender");
			};

			btnGroup1.Click += (s, e) => OpenConjugationPage(intent, (s as Button).Text);
			btnGroup2.Click += (s, e) => OpenConjugationPage(intent, (s as Button).Text);
			btnGroup3.Click += (s, e) => OpenConjugationPage(intent, (s as Button).Text);
			btnGroup4.Click += (s, e) => OpenConjugationPage(intent, (s as Button).Text);
			btnGroup5.Click += (s, e) => OpenConjugationPage(intent, (s as Button).Text);
			btnGroup6.Click += (s, e) => OpenConjugationPage(intent, (s as Button).Text);
			btnGroup7.Click += (s, e) => OpenConjugationPage(intent, (s as Button).Text);
			btnGroup8.Click += (s, e) => OpenConjugationPage(intent, (s as Button).Text);
			btnGroup9.Click += (s, e) => OpenConjugationPage(intent, (s as Button).Text);
			btnGroup10.Click += (s, e) => OpenConjugationPage(intent, (s as Button).Text);
			// Groups already loaded are applied now; otherwise the handler below applies them when
			// they arrive.
			if(Page.LoadVerbGroupsStatus == BasePage.LoadStatus.Finished) {
				if( Page.VerbGroups?.Length > 0) {
					HideUnusedConjugations(view, Page.VerbGroups);
				}
			}
			// Subscribed anew every time the menu opens, in place of the earlier menu's handler. The
			// event arrives off the UI thread.
			Page.VerbGroupsLoaded -= verbGroupsLoaded;
			verbGroupsLoaded = (s, e) => {
				RunOnUiThread(() => {
					if(Page.VerbGroups?.Length > 0) {
						HideUnusedConjugations(view, Page.VerbGroups);
					}
				});
			};
			Page.VerbGroupsLoaded += verbGroupsLoaded;
			dialog.SetContentView(view);
			dialog.Show();
		}
		/// <summary>
		/// The label, the scroller and each listed group's button are made visible. Numbers outside
		/// 1–10 match no case and are ignored; for example, {1, 4} shows btnConjGroup1 and
		/// btnConjGroup4.
		/// </summary>
		void HideUnusedConjugations(View view, int[] groups) {
			if(groups == null) {
				return;
			}
			TextView txtVerbGroup = view.FindViewById<TextView> (Resource.Id.txtVerbGroup);
			HorizontalScrollView hScrl = view.FindViewById<HorizontalScrollView>(Resource.Id.hScrlVerbGroups);
			if(groups.Length > 0) {
				txtVerbGroup.Visibility = ViewStates.Visible;
				hScrl.Visibility = ViewStates.Visible;
			}
			foreach(var group in groups) {
				Button groupBtn = null;
				switch(group) {
					case 1:
						groupBtn = view.FindViewById<Button>(Resource.Id.btnConjGroup1);
					break;
					case 2:
						groupBtn = view.FindViewById<Button>(Resource.Id.btnConjGroup2);
						break;
					case 3:
						groupBtn = view.FindViewById<Button>(Resource.Id.btnConjGroup3);
						break;
					case 4:
						groupBtn = view.FindViewById<Button>(Resource.Id.btnConjGroup4);
						break;
					case 5:
						groupBtn = view.FindViewById<Button>(Resource.Id.btnConjGroup5);
						break;
					case 6:
						groupBtn = view.FindViewById<Button>(Resource.Id.btnConjGroup6);
						break;
					case 7:
						groupBtn = view.FindViewById<Button>(Resource.Id.btnConjGroup7);
						break;
					case 8:
						groupBtn = view.FindViewById<Button>(Resource.Id.btnConjGroup8);
						break;
					case 9:
						groupBtn = view.FindViewById<Button>(Resource.Id.btnConjGroup9);
						break;
					case 10:
						groupBtn = view.FindViewById<Button>(Resource.Id.btnConjGroup10);
						break;
				}
				if(groupBtn != null) {
					groupBtn.Visibility = ViewStates.Visible;
				}
			}
		}
		/// <summary>
		/// The group value comes from the tapped button's text and is removed after the launch, so
		/// the shared intent carries no stale group.
		/// </summary>
		void OpenConjugationPage(Intent intent, string group) {
			Core.Services.MessageService.Dispose();
			intent.PutExtra("group", group);
			StartActivity(intent);
			intent.RemoveExtra("group");
		}

		/// <summary>
		/// Ignores repeated taps until the page's callback clears the flag, and acts only once the
		/// articles have finished loading.
		/// </summary>
		bool openingLink;
		void OnLinkClick() {
			if(Page.LoadArticlesStatus == Core.Pages.BasePage.LoadStatus.Finished) {
				if(!openingLink) {
					openingLink = true;
					Page.OnLinkClick(() => {
						openingLink = false;
					});
				}
			}
		}
	}
	/// <summary>
	/// A span drawn in a fixed color without underline that passes taps to Click. If Click is null,
	/// a tap does nothing.
	/// </summary>
	internal class CustomClickableSpan : ClickableSpan {
		public Color Color { get; set; }

		public string Text { get; set; }
		public Action<View> Click;

		public CustomClickableSpan(Color color, string text) {
			Color = color;
			Text = text;
		}
		public override void OnClick(View widget) {
			Click?.Invoke(widget);
		}

		/// <summary>
		/// Color and underline are set after the base styling so they override the default link
		/// look.
		/// </summary>
		public override void UpdateDrawState(TextPaint ds) {
			base.UpdateDrawState(ds);
			ds.UnderlineText = false;
			ds.Color = Color;
		}
	}
}
