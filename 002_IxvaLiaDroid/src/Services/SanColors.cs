/*
 * Holds the colours and Android drawable resource ids for one theme, chosen once in the
 * constructor. The private fields hold a light and a dark value for most colours, and the
 * constructor copies one set into the public properties. Designer reads them through its Theme
 * property, which creates a new instance on every read. Because the fields are instance
 * initializers, their ParseColor calls run again on each construction. GetLoadLineHeight, the only
 * method, converts a fixed 1.1 dp through Designer.DpToPixels.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Plugin.CurrentActivity;
using IxvaLia.Core;

namespace IxvaLia.Droid.Services
{
    /// <summary>
    /// Colours and drawable ids for one theme; Light selects the light set and every other
    /// theme the dark set.
    /// </summary>
    public class SanColors
    {
        /// <summary>
        /// Only the constructor assigns the seven properties with private setters (three colours
        /// and four drawable ids); the rest have internal setters, so other code in this assembly
        /// can overwrite them on an instance after construction.
        /// </summary>
        public Color BackgroundColor { get; private set; }
        public Color TooltipColor { get; private set; }
        public Color LoadLineColor { get; private set; }

        public Color VerbColor { get; internal set; }

        /// <summary>
        /// The integer properties hold Android drawable resource ids from Resource.Drawable, not
        /// colours.
        /// </summary>
        public int MailIcon { get; private set; }
        public int SearchBackground { get; private set; }
        public int ButtonBackground { get; private set; }
        public int ButtonBackgroundPressed { get; private set; }
        public int DevaEngIcon { get; internal set; }
        public int EngDevaIcon { get; internal set; }
        public int SelectorView { get; internal set; }
        public int LinkIcon { get; internal set; }
        public Color MasculineColor { get; internal set; }
        public Color NeuterColor { get; internal set; }
        public Color FeminineColor { get; internal set; }
        public Color AdjectiveColor { get; internal set; }
        public Color BaseFormsLinkColor { get; internal set; }
        public Color DictOriginColor { get; internal set; }
        public Color IndeclinableColor { get; internal set; }
        public Color PronounColor { get; internal set; }
        public Color SearchedWordBackground { get; internal set; }
        public Color SambodhanaColor { get; internal set; }
        public Color ConjugationTypeColor { get; internal set; }
        public Color DeclensionUnevenColor { get; internal set; }
        public Color NoConnectionBlackColor { get; internal set; }
        public Color ConnectionReachedGreenColor { get; internal set; }

        /// <summary>
        /// Line height in pixels, truncated: at density 3.0, 1.1 dp gives 3.3 and returns 3.
        /// </summary>
        public int GetLoadLineHeight(Context context) => Designer.DpToPixels(context, 1.1f);

        /// <summary>
        /// Per-theme source values in light and dark pairs; the hex strings are parsed by
        /// Color.ParseColor each time an instance is created.
        /// </summary>
        Color tooltipDark = Color.BurlyWood;
        Color loadDark = Color.ParseColor("#0bbc2b");

        Color tooltipLight = Color.ParseColor("#ca8b3a");
        Color loadLight = Color.ParseColor("#018c39");

        Color verbColorLight =  Color.ParseColor("#8397a6");
        Color verbColorDark = Color.ParseColor("#7f94a3");

        Color masculineLight = Color.OrangeRed;
        Color masculineDark = Color.ParseColor("#f52222");

        Color neuterLight = Color.ParseColor("#36c946");
        Color neuterDark = Color.LimeGreen;

        Color feminineLight = Color.DodgerBlue;
        Color feminineDark = Color.ParseColor("#3f7cd1");

        Color adjectiveLight = Color.ParseColor("#f28722");
        Color adjectiveDark = Color.DarkOrange;

        Color baseFormLinkLight = Color.ParseColor("#32576f");
        Color baseFormLinkDark = Color.ParseColor("#3c6580");

        Color dictOriginLight = Color.ParseColor("#1d8488");
        Color dictOriginDark = Color.ParseColor("#3aa197");

        Color indeclinableLight = Color.MediumPurple;
        Color indeclinableDark = Color.ParseColor("#9787e0");

        /// <summary>
        /// The pronoun colour is identical in both themes.
        /// </summary>
        Color pronounLight = Color.ParseColor("#63b4c2");
        Color pronounDark = Color.ParseColor("#63b4c2");

        Color searchedBackLight = Color.ParseColor("#80CBC4");
        Color searchedBackDark = Color.ParseColor("#00695C");

        Color sambodhanaLight = Color.ParseColor("#383838");
        Color sambodhanaDark = Color.ParseColor("#b8b8b8");

        Color declensionUnevenLight = Color.ParseColor("#dbe2e7");
        Color declensionUnevenDark = Color.ParseColor("#ededed");

        Color backgroundColorLight = Color.ParseColor("#ffffff");
        Color backgroundColorDark = Color.ParseColor("#3b3b3b");

        /// <summary>
        /// A single conjugation-type colour shared by both themes, with the same hex as the dark
        /// searched-word background.
        /// </summary>
        Color conjugationTypeBoth = Color.ParseColor("#00695C");

        public SanColors(SanTheme theme)
        {
            // Both branches assign the same 26 properties, so every property holds a theme value
            // after construction.
            if (theme == SanTheme.Light)
            {
                TooltipColor = tooltipLight;
                LoadLineColor = loadLight;
                VerbColor = verbColorLight;
                MasculineColor = masculineLight;
                NeuterColor = neuterLight;
                FeminineColor = feminineLight;
                AdjectiveColor = adjectiveLight;
                BaseFormsLinkColor = baseFormLinkLight;
                DictOriginColor = dictOriginLight;
                IndeclinableColor = indeclinableLight;
                PronounColor = pronounLight;
                SambodhanaColor = sambodhanaLight;
                SearchedWordBackground = searchedBackLight;
                ConjugationTypeColor = conjugationTypeBoth;
                DeclensionUnevenColor = declensionUnevenLight;
                BackgroundColor = backgroundColorLight;
                // The connection-state colours are given inline rather than as field pairs; only
                // the no-connection shade differs between themes.
                NoConnectionBlackColor = Color.ParseColor("#333333");
                ConnectionReachedGreenColor = Color.ParseColor("#34c759");
                MailIcon = Resource.Drawable.icoovalmaillitenanumb;
                ButtonBackground = Resource.Drawable.navColor;
                ButtonBackgroundPressed = Resource.Drawable.navColorPressed;
                // Same drawable that Designer.SetSearchfieldStyle puts on the search field for the
                // Light theme.
                SearchBackground = Resource.Drawable.editTextBackgroundLitenatumb;
                DevaEngIcon = Resource.Drawable.btndeaeng;
                EngDevaIcon = Resource.Drawable.btnengdea;
                SelectorView = Resource.Drawable.selector;
                LinkIcon = Resource.Drawable.ic_link_24dp;
            }
            else
            { 
                TooltipColor = tooltipDark;
                LoadLineColor = loadDark;
                VerbColor = verbColorDark;
                MasculineColor = masculineDark;
                NeuterColor = neuterDark;
                FeminineColor = feminineDark;
                AdjectiveColor = adjectiveDark;
                BaseFormsLinkColor = baseFormLinkDark;
                DictOriginColor = dictOriginDark;
                IndeclinableColor = indeclinableDark;
                PronounColor = pronounDark;
                SambodhanaColor = sambodhanaDark;
                SearchedWordBackground = searchedBackDark;
                ConjugationTypeColor = conjugationTypeBoth;
                DeclensionUnevenColor = declensionUnevenDark;
                BackgroundColor = backgroundColorDark;
                NoConnectionBlackColor = Color.ParseColor("#232323");
                ConnectionReachedGreenColor = Color.ParseColor("#34c759");

                MailIcon = Resource.Drawable.icoovalmailnight;
                // Same drawable that the search field gets for the Dark theme in
                // Designer.SetSearchfieldStyle.
                SearchBackground = Resource.Drawable.editTextBoarderLitenatumd;
                ButtonBackground = Resource.Drawable.navColorNight;
                ButtonBackgroundPressed = Resource.Drawable.navColorNightPressed;
                DevaEngIcon = Resource.Drawable.btndeaengnight;
                EngDevaIcon = Resource.Drawable.btnengdeanight;
                SelectorView = Resource.Drawable.selector_night;
                LinkIcon = Resource.Drawable.ic_link_night_24dp;
            }
        }

    }
}
