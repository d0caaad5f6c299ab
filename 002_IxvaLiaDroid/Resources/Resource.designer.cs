[assembly: global::Android.Runtime.ResourceDesigner("IxvaLia.Droid.Resource", IsApplication = true)]

namespace IxvaLia.Droid
{
	public partial class Resource
	{
		public partial class Attribute
		{
			public const int pageCount = 0x7f010000;
			public const int activePage = 0x7f010001;
			public const int clickableRipple = 0x7f010002;
		}
		public partial class Color
		{
			public const int gray550 = 0x7f020000;
		}
		public partial class Drawable
		{
			public const int AddWordToFavorite = 0x7f030000;
			public const int WordIsFavorite = 0x7f030001;
			public const int btndeaeng = 0x7f030002;
			public const int btndeaengnight = 0x7f030003;
			public const int btnengdea = 0x7f030004;
			public const int btnengdeanight = 0x7f030005;
			public const int editTextBackgroundLitenatumb = 0x7f030006;
			public const int editTextBoarderLitenatumd = 0x7f030007;
			public const int ic_bookmark_red_24 = 0x7f030008;
			public const int ic_dict_add = 0x7f030009;
			public const int ic_link_24dp = 0x7f03000a;
			public const int ic_link_night_24dp = 0x7f03000b;
			public const int ic_menu_main = 0x7f03000c;
			public const int ic_user_english = 0x7f03000d;
			public const int iconMenu = 0x7f03000e;
			public const int icoovalmaillitenanumb = 0x7f03000f;
			public const int icoovalmailnight = 0x7f030010;
			public const int indicator_dot_off = 0x7f030011;
			public const int indicator_dot_white = 0x7f030012;
			public const int info_dark = 0x7f030013;
			public const int info_light = 0x7f030014;
			public const int loading_rotation = 0x7f030015;
			public const int navColor = 0x7f030016;
			public const int navColorNight = 0x7f030017;
			public const int navColorNightPressed = 0x7f030018;
			public const int navColorPressed = 0x7f030019;
			public const int progress_bar = 0x7f03001a;
			public const int selector = 0x7f03001b;
			public const int selector_night = 0x7f03001c;
			public const int sort = 0x7f03001d;
			public const int sort_dark = 0x7f03001e;
			public const int uteditcursorsgray = 0x7f03001f;
			public const int uteditcursorsyellow = 0x7f030020;
		}
		public partial class Id
		{
			public const int MainRelative = 0x7f040000;
			public const int Menu1Icon = 0x7f040001;
			public const int Menu1Text = 0x7f040002;
			public const int Menu2Icon = 0x7f040003;
			public const int Menu2Text = 0x7f040004;
			public const int ReloadButton = 0x7f040005;
			public const int actionBar = 0x7f040006;
			public const int actionMenu = 0x7f040007;
			public const int activeTable = 0x7f040008;
			public const int btn01 = 0x7f040009;
			public const int btn02 = 0x7f04000a;
			public const int btn03 = 0x7f04000b;
			public const int btn04 = 0x7f04000c;
			public const int btn05 = 0x7f04000d;
			public const int btn06 = 0x7f04000e;
			public const int btn07 = 0x7f04000f;
			public const int btn08 = 0x7f040010;
			public const int btn09 = 0x7f040011;
			public const int btn1 = 0x7f040012;
			public const int btn10 = 0x7f040013;
			public const int btn2 = 0x7f040014;
			public const int btnAbout = 0x7f040015;
			public const int btnAlphabet = 0x7f040016;
			public const int btnBuyFull = 0x7f040017;
			public const int btnClear = 0x7f040018;
			public const int btnCollections = 0x7f040019;
			public const int btnConjGroup1 = 0x7f04001a;
			public const int btnConjGroup10 = 0x7f04001b;
			public const int btnConjGroup2 = 0x7f04001c;
			public const int btnConjGroup3 = 0x7f04001d;
			public const int btnConjGroup4 = 0x7f04001e;
			public const int btnConjGroup5 = 0x7f04001f;
			public const int btnConjGroup6 = 0x7f040020;
			public const int btnConjGroup7 = 0x7f040021;
			public const int btnConjGroup8 = 0x7f040022;
			public const int btnConjGroup9 = 0x7f040023;
			public const int btnFeminineGenderConjugation = 0x7f040024;
			public const int btnFirstAnswer = 0x7f040025;
			public const int btnFourthAnswer = 0x7f040026;
			public const int btnGenderFemn = 0x7f040027;
			public const int btnGenderMasc = 0x7f040028;
			public const int btnGenderNeutr = 0x7f040029;
			public const int btnHistory = 0x7f04002a;
			public const int btnManyResultsDOWN = 0x7f04002b;
			public const int btnManyResultsUP = 0x7f04002c;
			public const int btnMasculineGenderConjugation = 0x7f04002d;
			public const int btnMyDict = 0x7f04002e;
			public const int btnNeuterGenderConjugation = 0x7f04002f;
			public const int btnPractice = 0x7f040030;
			public const int btnRandom = 0x7f040031;
			public const int btnRandomWord = 0x7f040032;
			public const int btnRate = 0x7f040033;
			public const int btnReload = 0x7f040034;
			public const int btnRetry = 0x7f040035;
			public const int btnSearch = 0x7f040036;
			public const int btnSecondAnswer = 0x7f040037;
			public const int btnSettings = 0x7f040038;
			public const int btnStartQuiz = 0x7f040039;
			public const int btnStartQuizReversed = 0x7f04003a;
			public const int btnThirdAnswer = 0x7f04003b;
			public const int btnWotd = 0x7f04003c;
			public const int chb_origin = 0x7f04003d;
			public const int colorBar = 0x7f04003e;
			public const int conjugationsPerspectives = 0x7f04003f;
			public const int content_grid = 0x7f040040;
			public const int customSelectedTextView = 0x7f040041;
			public const int divider = 0x7f040042;
			public const int dual = 0x7f040043;
			public const int etSearchQuery = 0x7f040044;
			public const int flListItem = 0x7f040045;
			public const int flStatusBar = 0x7f040046;
			public const int hScrlVerbGroups = 0x7f040047;
			public const int hScrollViewGroups = 0x7f040048;
			public const int icnMail = 0x7f040049;
			public const int imDict = 0x7f04004a;
			public const int imPracticeBadge = 0x7f04004b;
			public const int imWotdBadge = 0x7f04004c;
			public const int imgBtn1 = 0x7f04004d;
			public const int imgBtn2 = 0x7f04004e;
			public const int imgFavorite = 0x7f04004f;
			public const int imgLockCollections = 0x7f040050;
			public const int imgLockPractice = 0x7f040051;
			public const int img_book = 0x7f040052;
			public const int img_delete = 0x7f040053;
			public const int img_drag = 0x7f040054;
			public const int item_conjugation_1 = 0x7f040055;
			public const int item_conjugation_2 = 0x7f040056;
			public const int item_conjugation_3 = 0x7f040057;
			public const int item_conjugation_4 = 0x7f040058;
			public const int lblEmpty = 0x7f040059;
			public const int linLayWordManyResults = 0x7f04005a;
			public const int listview_declension_activity = 0x7f04005b;
			public const int llSearchboxRoot = 0x7f04005c;
			public const int load_bar = 0x7f04005d;
			public const int loadbar3 = 0x7f04005e;
			public const int loadingIndicator = 0x7f04005f;
			public const int main = 0x7f040060;
			public const int main_layout_activity = 0x7f040061;
			public const int middleTable = 0x7f040062;
			public const int noConnectionView = 0x7f040063;
			public const int no_connection_frame = 0x7f040064;
			public const int no_connection_text = 0x7f040065;
			public const int no_results = 0x7f040066;
			public const int notEnoughFavorites = 0x7f040067;
			public const int pageIndicatorView = 0x7f040068;
			public const int participleFormTitle = 0x7f040069;
			public const int passiveTable = 0x7f04006a;
			public const int plural = 0x7f04006b;
			public const int rclItems = 0x7f04006c;
			public const int rcl_search_results = 0x7f04006d;
			public const int recycleList = 0x7f04006e;
			public const int rootLinearLayout = 0x7f04006f;
			public const int scrlView = 0x7f040070;
			public const int scrlViewMain = 0x7f040071;
			public const int scrlViewWordPage = 0x7f040072;
			public const int search = 0x7f040073;
			public const int search_word_content = 0x7f040074;
			public const int search_word_text = 0x7f040075;
			public const int separCase = 0x7f040076;
			public const int separDual = 0x7f040077;
			public const int separSing = 0x7f040078;
			public const int settings_checkBoxAll = 0x7f040079;
			public const int settings_checkBoxBaseForms = 0x7f04007a;
			public const int settings_checkBoxDictInfo = 0x7f04007b;
			public const int settings_checkKeyboardAssist = 0x7f04007c;
			public const int settings_chkBoxStoreHistory = 0x7f04007d;
			public const int settings_d1 = 0x7f04007e;
			public const int settings_d2 = 0x7f04007f;
			public const int settings_fontSize = 0x7f040080;
			public const int settings_imgDictInfoTip = 0x7f040081;
			public const int settings_imgOriginFormsInfo = 0x7f040082;
			public const int settings_layout1 = 0x7f040083;
			public const int settings_radioButtonGrammarScriptDevanagari = 0x7f040084;
			public const int settings_radioButtonGrammarScriptLatin = 0x7f040085;
			public const int settings_radioButtonPrefScriptDevanagari = 0x7f040086;
			public const int settings_radioButtonPrefScriptLatin = 0x7f040087;
			public const int settings_radioGroupGrammarScript = 0x7f040088;
			public const int settings_radioGroupPreferableScript = 0x7f040089;
			public const int settings_radioGroupTheme = 0x7f04008a;
			public const int settings_rdbGroupSeachMode = 0x7f04008b;
			public const int settings_rdbSeachModeBaseForms = 0x7f04008c;
			public const int settings_rdbSeachModeNonStrict = 0x7f04008d;
			public const int settings_rdbSeachModeStrict = 0x7f04008e;
			public const int settings_recyclerOrigins = 0x7f04008f;
			public const int settings_scrollView1 = 0x7f040090;
			public const int settings_themeDark = 0x7f040091;
			public const int settings_themeLight = 0x7f040092;
			public const int sing = 0x7f040093;
			public const int textView1 = 0x7f040094;
			public const int textViewActiveDual = 0x7f040095;
			public const int textViewActivePlural = 0x7f040096;
			public const int textViewActiveSingular = 0x7f040097;
			public const int textViewMiddleDual = 0x7f040098;
			public const int textViewMiddlePlural = 0x7f040099;
			public const int textViewMiddleSingular = 0x7f04009a;
			public const int textViewNumberCase1 = 0x7f04009b;
			public const int textViewNumberCase2 = 0x7f04009c;
			public const int textViewNumberCase3 = 0x7f04009d;
			public const int textViewNumberDual = 0x7f04009e;
			public const int textViewNumberPlural = 0x7f04009f;
			public const int textViewNumberSingular = 0x7f0400a0;
			public const int textViewPassiveDual = 0x7f0400a1;
			public const int textViewPassivePlural = 0x7f0400a2;
			public const int textViewPassiveSingular = 0x7f0400a3;
			public const int textViewVoice = 0x7f0400a4;
			public const int textviewList = 0x7f0400a5;
			public const int tglBtnMode = 0x7f0400a6;
			public const int title = 0x7f0400a7;
			public const int titleYears = 0x7f0400a8;
			public const int togglebuttons_search_mode = 0x7f0400a9;
			public const int txtAppVersion = 0x7f0400aa;
			public const int txtBase = 0x7f0400ab;
			public const int txtBaseForm = 0x7f0400ac;
			public const int txtMockSing = 0x7f0400ad;
			public const int txtNoTranslations = 0x7f0400ae;
			public const int txtOriginForms = 0x7f0400af;
			public const int txtQuestion = 0x7f0400b0;
			public const int txtSanClubWeb = 0x7f0400b1;
			public const int txtStatusMessage = 0x7f0400b2;
			public const int txtTitle = 0x7f0400b3;
			public const int txtToolbarTitle = 0x7f0400b4;
			public const int txtVerbGroup = 0x7f0400b5;
			public const int txtViewGroups = 0x7f0400b6;
			public const int txtViewWord = 0x7f0400b7;
			public const int txtViewWordGrammars = 0x7f0400b8;
			public const int txtViewWordNoTranslations = 0x7f0400b9;
			public const int txtWord = 0x7f0400ba;
			public const int txt_base_forms_title = 0x7f0400bb;
			public const int txt_language = 0x7f0400bc;
			public const int viewCurtain = 0x7f0400bd;
			public const int viewDivider = 0x7f0400be;
			public const int widget_toolbar = 0x7f0400bf;
		}
		public partial class Layout
		{
			public const int ConjugationTypeMenu = 0x7f050000;
			public const int PracticeWordsPage = 0x7f050001;
			public const int SettingsLayout = 0x7f050002;
			public const int WordArticles = 0x7f050003;
			public const int aboutPage = 0x7f050004;
			public const int activityWordsSearch = 0x7f050005;
			public const int activity_history = 0x7f050006;
			public const int activity_my_dict = 0x7f050007;
			public const int dialogMainMenu = 0x7f050008;
			public const int item_base_list = 0x7f050009;
			public const int item_base_title = 0x7f05000a;
			public const int item_declination = 0x7f05000b;
			public const int item_history_favorite = 0x7f05000c;
			public const int item_loading = 0x7f05000d;
			public const int item_origin = 0x7f05000e;
			public const int item_origin_form_title = 0x7f05000f;
			public const int item_word_search_result = 0x7f050010;
			public const int item_zero_elements = 0x7f050011;
			public const int menuTemplate = 0x7f050012;
			public const int noconnection = 0x7f050013;
			public const int page_conjugation = 0x7f050014;
			public const int page_conjugation_noun = 0x7f050015;
			public const int panelSearchBoxExtraWide = 0x7f050016;
			public const int panelSearchBoxWide = 0x7f050017;
			public const int popup_genders = 0x7f050018;
			public const int row_base_forms_item = 0x7f050019;
			public const int row_base_forms_title = 0x7f05001a;
			public const int row_origin = 0x7f05001b;
			public const int row_search_word_item = 0x7f05001c;
			public const int search_history_row = 0x7f05001d;
			public const int template_item_conjugation = 0x7f05001e;
			public const int template_item_participles = 0x7f05001f;
			public const int template_list_conjugations_bottom = 0x7f050020;
			public const int word_page_old = 0x7f050021;
			public const int words_search_activity = 0x7f050022;
			public const int words_search_panel = 0x7f050023;
			public const int words_search_panel_try_sanskrit = 0x7f050024;
		}
		public partial class Mipmap
		{
			public const int favorites = 0x7f060000;
			public const int favorites_filled = 0x7f060001;
			public const int ic_launcher = 0x7f060002;
			public const int practice = 0x7f060003;
		}
		public partial class String
		{
			public const int Practice = 0x7f070000;
			public const int app_name = 0x7f070001;
			public const int inDeclention = 0x7f070002;
			public const int sans_origin = 0x7f070003;
			public const int search_non_strict_free = 0x7f070004;
			public const int search_strict_free = 0x7f070005;
			public const int tag_RunTime = 0x7f070006;
		}
		public partial class Style
		{
			public const int AppTheme = 0x7f080000;
			public const int SanLitenatum = 0x7f080001;
			public const int SanNight = 0x7f080002;
			public const int SplashLightTheme = 0x7f080003;
		}
		public partial class Styleable
		{
			public static int[] PageIndicator = new int[] { 0x7f010000, 0x7f010001 };
			public const int PageIndicator_pageCount = 0;
			public const int PageIndicator_activePage = 1;
		}
	}
}
