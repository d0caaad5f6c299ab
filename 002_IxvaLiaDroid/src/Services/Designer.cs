/*
 * Turns the app's theme setting and dictionary data into Android styling: it picks the activity
 * theme, styles a search field, converts dp to pixels, and builds SpannableStringBuilder text with
 * colour, size, italic, background and clickable spans. Every colour comes from Theme, which
 * builds a fresh SanColors from Settings.Theme on each read, so styling follows the setting at the
 * moment of the call. GetStyledOriginForms and GetStyledOriginForm colour grammar forms by
 * scanning their text. GetColoredTranslations applies the character ranges listed in an
 * AttributedArticle through the private span helpers at the end. Apart from the logger, nothing is
 * kept between calls.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Java.Lang.Reflect;
using IxvaLia.Core;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;
using IxvaLia.Droid.Helpers;
using IxvaLia.Droid.Platform;
using NorraZo.Core.Interfaces.Services;
using NorraZo.Core.Models;
using NorraZo.Core.Services;

namespace IxvaLia.Droid.Services
{
    public static class Designer
    {
        /// <summary>
        /// Not cached: each read runs the SanColors constructor, so a method that reads Theme
        /// several times builds several instances, and a theme change shows on the very next read.
        /// </summary>
        public static SanColors Theme => new SanColors(Settings.Theme);

        /// <summary>
        /// Only Dark and Light are mapped; any other theme value leaves the activity's
        /// manifest theme as it is.
        /// </summary>
        public static void SetTheme(Activity activity)
        {
            // Android applies an activity theme only to views created after it is set, so this has
            // effect only if it is called before the content view is inflated.
            switch (Settings.Theme)
            {
                case SanTheme.Dark:
                    activity.SetTheme(Resource.Style.SanNight);
                    break;

                case SanTheme.Light:
                    activity.SetTheme(Resource.Style.SanLitenatum);
                    break;
            }
        }

        internal static void SetSearchfieldStyle(EditText editText)
        {
            // Throwaway view used only for its Java class: GetDeclaredField finds only fields
            // declared on that exact class, so mCursorDrawableRes is looked up on TextView rather
            // than on the EditText's own class.
            TextView textView = new TextView(editText.Context);
            // 15 dp of padding on every side, scaled by the system display density; at density 2.0
            // the padding is 30 px, and the cast drops any fraction.
            float density = Resources.System.DisplayMetrics.Density;
            int padding = (int)(15f * density);

            // For themes other than Dark and Light, the field keeps its background, padding and
            // cursor unchanged.
            switch (Settings.Theme)
            {
                case SanTheme.Dark:
                    editText.SetBackgroundResource(Resource.Drawable.editTextBoarderLitenatumd);
                    editText.SetPadding(padding, padding, padding, padding);
                    // Reflection reaches a non-public cursor field; if the lookup or the
                    // assignment throws, the exception is swallowed and the cursor keeps its
                    // default drawable, while the background and padding set above stay applied.
                    try
                    {
                        Field fCursorDrawableRes = textView.Class.GetDeclaredField("mCursorDrawableRes");
                        fCursorDrawableRes.Accessible = true;
                        fCursorDrawableRes.Set(editText, Resource.Drawable.uteditcursorsgray);
                    }
                    catch (Exception)
                    {

                    }
                    break;

                case SanTheme.Light:
                    editText.SetBackgroundResource(Resource.Drawable.editTextBackgroundLitenatumb);
                    editText.SetPadding(padding, padding, padding, padding);
                    // Same reflective cursor change as the Dark branch, with a yellow cursor
                    // drawable.
                    try
                    {
                        Field fCursorDrawableRes = textView.Class.GetDeclaredField("mCursorDrawableRes");
                        fCursorDrawableRes.Accessible = true;
                        fCursorDrawableRes.Set(editText, Resource.Drawable.uteditcursorsyellow);
                    }
                    catch (Exception)
                    {

                    }
                    break;
            }
        }

        public static int DpToPixels(Context context, float valueInDp)
        {
            // ApplyDimension with Dip multiplies by the context's density and the cast truncates:
            // 1.1 dp at density 2.625 gives 2.8875, returned as 2.
            Android.Util.DisplayMetrics metrics = context.Resources.DisplayMetrics;
            int pixels = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, valueInDp, metrics);
            return pixels;
        }

        /// <summary>
        /// Resolved once, during static initialization of Designer, through DependencyService; the
        /// same instance serves all calls.
        /// </summary>
        public static ILogger Logger = DependencyService.Resolve<ILogger>().GetCurrentClassLogger(false);


        /// <summary>
        /// Builds a block headed by the localized origin title, followed by the coloured text of
        /// each grammar form, where the last word of each form is a link that calls
        /// clickFormAction. Returns null when the forms add two characters or fewer after the
        /// header and its divider.
        /// </summary>
        public static SpannableStringBuilder GetStyledOriginForms(
            ObservableCollection<SimpleGrammar> formattedForms,
            Action<View> clickFormAction)
        {
            Logger.Info("GetStyledOriginForms");

            string originText = ResourceExtensions.GetString(Resource.String.sans_origin);
            string divider = "\n\n";
            // Header plus a blank-line divider; only the header characters get the origin colour
            // and the 1.1x size, and the divider stays plain.
            SpannableStringBuilder styledOrigin = new SpannableStringBuilder(originText + divider);
            var originSpan = new ForegroundColorSpan(Theme.DictOriginColor);
            var originSizeSpan = new RelativeSizeSpan(1.1f);
            int originHeaderCount = originText.Length;
            styledOrigin.SetSpan(originSpan, 0, originHeaderCount, 0);
            styledOrigin.SetSpan(originSizeSpan, 0, originHeaderCount, 0);

            foreach (var simpleGrammar in formattedForms)
            {
                string formText = "";
                string baseFormText =
                     Settings.PreferableScript == SanskritScript.Devanagari ?
                    TextServices.ToTranscription(simpleGrammar.BaseWord)
                    : simpleGrammar.BaseWord;

                bool isVerb = simpleGrammar.Parts.Contains("verb") || simpleGrammar.Parts.Contains("participle") || simpleGrammar.Parts.Contains("indeclinable");
                if (isVerb)
                {
                    formText = simpleGrammar.FormattedGrammar ?? "";
                }
                else
                {
                    formText = simpleGrammar.FormattedGrammar ?? "";
                }
                // The indices below are computed on formText but applied to the builder
                // GetColoredBaseForm returns, so they line up only if that builder holds the same
                // characters at the same positions.
                SpannableStringBuilder coloredGrammarForm = TextServiceAndroid.GetColoredBaseForm(formText, false);

                // With no space, index is -1 and the link covers the whole form; for "ab cd",
                // index is 2 and the link covers "cd", positions 3 to 5.
                int index = formText.LastIndexOf(' ');
                var spanClickableForm = new SanClickableSpan(Theme.BaseFormsLinkColor, formText.Substring(index + 1));
                // Wrapped in a lambda so that a null clickFormAction is tolerated at click time.
                spanClickableForm.Click = view => clickFormAction?.Invoke(view);

                coloredGrammarForm.SetSpan(spanClickableForm, index + 1, formText.Length, SpanTypes.ExclusiveExclusive);
                styledOrigin.Append(coloredGrammarForm);
            }
            // The threshold is header length + 4, two more than the header plus the "\n\n"
            // divider: with a 6-character header the builder is 8 long before any form, and any
            // total up to 10 returns null.
            if (styledOrigin.Length() <= originHeaderCount + 4)
            {
                // empty form --> don't show the origin
                return null;
            }
            // Removes the single last character of the built text, which belongs to the last
            // appended form.
            styledOrigin.Delete(styledOrigin.Length() - 1, styledOrigin.Length());

            return styledOrigin;
        }

        /// <summary>
        /// Colours one form string: the base word in the link colour, the standalone markers "a",
        /// "m", "n" and "f" in the adjective and gender colours, and number and derivation labels
        /// in italics, all found by plain substring search.
        /// </summary>
        public static SpannableStringBuilder GetStyledOriginForm(string form, bool baseWordFirst  = true)
        {
            // Search copy with "ǹ" replaced by "n", so an accented marker such as " ǹ," is found
            // as neuter; positions found in it are applied to the original form, so they hold only
            // while the replacement keeps every character at its index.
            string cleanFromAccent = form.Replace("ǹ", "n");
            var styled = new SpannableStringBuilder(form);

            CharacterStyle styleSpan;
            if (baseWordFirst)
            {
                // With no space, the whole form is the base word.
                int index = cleanFromAccent.IndexOf(' ');
                // For "ab m, cd" the link colour covers "ab", positions 0 to 2.
                styleSpan = new ForegroundColorSpan(Theme.BaseFormsLinkColor);
                styled.SetSpan(styleSpan, 0, index == -1 ? cleanFromAccent.Length : index, SpanTypes.ExclusiveExclusive);
            }
            else
            {
                // Base word last: the colour runs from the last space, which is included, to the
                // end; with no space, Math.Max makes it the whole text.
                int index = cleanFromAccent.LastIndexOf(' ');
                styleSpan = new ForegroundColorSpan(Theme.BaseFormsLinkColor);
                styled.SetSpan(styleSpan, Math.Max(index, 0), cleanFromAccent.Length, SpanTypes.ExclusiveExclusive);
            }


            // Each match key is the index of the leading space, so Key..Key+2 colours the space
            // and the marker letter: in "ab a, cd" the match at 2 colours " a". A marker at the
            // very start has no leading space, so it is added by hand as key 0 and coloured over
            // one character; a search match can sit at 0 only if the text starts with a space,
            // which rules out the StartsWith case, so the added key never duplicates one.
            var adjMaskulFemNeutIndexes = TextService.AllIndexesOf(cleanFromAccent, new string[] { " a,", " a " });
            if (cleanFromAccent.StartsWith("a ") || cleanFromAccent.StartsWith("a, "))
                adjMaskulFemNeutIndexes.Add(0, 1);
            if (adjMaskulFemNeutIndexes != null && adjMaskulFemNeutIndexes.Count > 0)
            {
                foreach (var adjMaskulFemNeutIndex in adjMaskulFemNeutIndexes)
                {
                    styleSpan = new ForegroundColorSpan(Theme.AdjectiveColor);
                    if (adjMaskulFemNeutIndex.Key != 0)
                    {
                        styled.SetSpan(styleSpan,
                            adjMaskulFemNeutIndex.Key, adjMaskulFemNeutIndex.Key + 2, SpanTypes.ExclusiveExclusive);
                    }
                    else
                    {
                        styled.SetSpan(styleSpan,
                            adjMaskulFemNeutIndex.Key, adjMaskulFemNeutIndex.Key + 1, SpanTypes.ExclusiveExclusive);
                    }
                }
            }

            // Same scheme as the adjective pass, for the masculine marker "m"; the four passes
            // differ only in letter and colour.
            var maskulineIndexes = TextService.AllIndexesOf(cleanFromAccent, new string[] { " m,", " m " });
            if (cleanFromAccent.StartsWith("m, ") || cleanFromAccent.StartsWith("m "))
                maskulineIndexes.Add(0, 1);
            if (maskulineIndexes != null && maskulineIndexes.Count > 0)
            {
                foreach (var adjMaskulFemNeutIndex in maskulineIndexes)
                {
                    styleSpan = new ForegroundColorSpan(Theme.MasculineColor);
                    if (adjMaskulFemNeutIndex.Key != 0)
                    {
                        styled.SetSpan(styleSpan,
                            adjMaskulFemNeutIndex.Key, adjMaskulFemNeutIndex.Key + 2, SpanTypes.ExclusiveExclusive);
                    }
                    else
                    {
                        styled.SetSpan(styleSpan,
                            adjMaskulFemNeutIndex.Key, adjMaskulFemNeutIndex.Key + 1, SpanTypes.ExclusiveExclusive);
                    }
                }
            }

            // Neuter pass; the "ǹ" replacement above is what lets accented neuter markers match
            // here.
            var neuterIndexes = TextService.AllIndexesOf(cleanFromAccent, new string[] { " n,", " n " });
            if (cleanFromAccent.StartsWith("n, ") || cleanFromAccent.StartsWith("n "))
                neuterIndexes.Add(0, 1);
            if (neuterIndexes != null && neuterIndexes.Count > 0)
            {
                foreach (var adjMaskulFemNeutIndex in neuterIndexes)
                {
                    styleSpan = new ForegroundColorSpan(Theme.NeuterColor);
                    if (adjMaskulFemNeutIndex.Key != 0)
                    {
                        styled.SetSpan(styleSpan,
                            adjMaskulFemNeutIndex.Key, adjMaskulFemNeutIndex.Key + 2, SpanTypes.ExclusiveExclusive);
                    }
                    else
                    {
                        styled.SetSpan(styleSpan,
                            adjMaskulFemNeutIndex.Key, adjMaskulFemNeutIndex.Key + 1, SpanTypes.ExclusiveExclusive);
                    }
                }
            }

            // Feminine pass, with the same key rules as the passes above.
            var feminineIndexes = TextService.AllIndexesOf(cleanFromAccent, new string[] { " f,", " f " });
            if (cleanFromAccent.StartsWith("f, ") || cleanFromAccent.StartsWith("f "))
                feminineIndexes.Add(0, 1);
            if (feminineIndexes != null && feminineIndexes.Count > 0)
            {
                foreach (var adjMaskulFemNeutIndex in feminineIndexes)
                {
                    styleSpan = new ForegroundColorSpan(Theme.FeminineColor);
                    if (adjMaskulFemNeutIndex.Key != 0)
                    {
                        styled.SetSpan(styleSpan,
                            adjMaskulFemNeutIndex.Key, adjMaskulFemNeutIndex.Key + 2, SpanTypes.ExclusiveExclusive);
                    }
                    else
                    {
                        styled.SetSpan(styleSpan,
                            adjMaskulFemNeutIndex.Key, adjMaskulFemNeutIndex.Key + 1, SpanTypes.ExclusiveExclusive);
                    }
                }
            }

            // Labels are matched anywhere in the text, not only as whole words; here each match's
            // value serves as the end of its italic span.
            var plurSingDualIndexes = TextService.AllIndexesOf(cleanFromAccent, new string[] { "Sing.", "Dual", "Pl.", "Caus.", "Int.", "Desid." });
            foreach (var item in plurSingDualIndexes)
            {
                styleSpan = new StyleSpan(Android.Graphics.TypefaceStyle.Italic);
                styled.SetSpan(styleSpan, item.Key, item.Value, SpanTypes.ExclusiveExclusive);
            }

            return styled;
        }

        /// <summary>
        /// Applies every attribute of the article as a span over its StartInd..EndInd range of the
        /// article text; the listed types get size, link, background or italic handling, and any
        /// other type is coloured through GetColor. clickAction, which may be null, is handed to
        /// both tooltip and redirect links.
        /// </summary>
        internal static SpannableStringBuilder GetColoredTranslations(AttributedArticle article, Action<View> clickAction = null)
        {
            Logger.Info("GetColoredTranslations");
            var styledText = new SpannableStringBuilder(article.Text);

            foreach (var attribute in article.Attributes)
            {
                if (attribute.Type == AttributedPart.ColorizableParts.MediumText)
                    SetMediumText(styledText, attribute.StartInd, attribute.EndInd);
                else if (attribute.Type == AttributedPart.ColorizableParts.Tooltip)
                    SetClickableText(styledText, Theme.TooltipColor, attribute.StartInd, attribute.EndInd, clickAction);
                else if (attribute.Type == AttributedPart.ColorizableParts.RedirectWord)
                    SetClickableText(styledText, Theme.BaseFormsLinkColor, attribute.StartInd, attribute.EndInd, clickAction);
                else if (attribute.Type == AttributedPart.ColorizableParts.PaintedBackground)
                    ColorTextBackground(styledText, Theme.SearchedWordBackground, attribute.StartInd, attribute.EndInd);
                else if (attribute.Type == AttributedPart.ColorizableParts.Italic)
                    SetItalicText(styledText, attribute.StartInd, attribute.EndInd);
                else
                {
                    // Types without a case in GetColor fall back to black.
                    var color = attribute.Type.GetColor();
                    ColorTextPart(styledText, color, attribute.StartInd, attribute.EndInd);
                }
            }
            return styledText;
        }

        private static void SetClickableText(SpannableStringBuilder styledText, Color color, int startInd, int endInd, Action<View> action)
        {
            // The link text is cut from the current builder text; StartInd must not exceed EndInd
            // and both must lie inside the text, or Substring throws before any span is added.
            var text = styledText.ToString().Substring(startInd, endInd - startInd);
            SanClickableSpan spanWordWindow = new SanClickableSpan(color, text);
            // Click is assigned as given, including null.
            spanWordWindow.Click = action;
            styledText.SetSpan(spanWordWindow, startInd, endInd, 0);
        }

        private static void SetItalicText(SpannableStringBuilder styledText, int startInd, int endInd)
        {
            StyleSpan italicSpan = new StyleSpan(Android.Graphics.TypefaceStyle.Italic);
            styledText.SetSpan(italicSpan, startInd, endInd, 0);
        }

        private static void SetMediumText(ISpannable styledText, int startInd, int endInd)
        {
            // Same 1.1x scale that GetStyledOriginForms uses for the origin header.
            var span = new RelativeSizeSpan(1.1f);
            styledText.SetSpan(span, startInd, endInd, 0);
        }

        private static void ColorTextPart(ISpannable styledText, Color color, int startInd, int endInd)
        {
            var span = new ForegroundColorSpan(color);
            styledText.SetSpan(span, startInd, endInd, 0);
        }

        private static void ColorTextBackground(ISpannable styledText, Color color, int startInd, int endInd)
        {
            var span = new BackgroundColorSpan(color);
            styledText.SetSpan(span, startInd, endInd, SpanTypes.ExclusiveExclusive);
        }

        /// <summary>
        /// Extension used by GetColoredTranslations for attribute types without a dedicated branch;
        /// each case reads Theme, so each call builds a new SanColors, and unlisted types return
        /// black.
        /// </summary>
        private static Color GetColor(this AttributedPart.ColorizableParts type)
        {
            Color color = Color.Black;
            switch (type)
            {
                case AttributedPart.ColorizableParts.DictionaryTitle:
                    color = Theme.DictOriginColor;
                    break;
                case AttributedPart.ColorizableParts.Adjective:
                    color = Theme.AdjectiveColor;
                    break;
                case AttributedPart.ColorizableParts.GenderMasculine:
                    color = Theme.MasculineColor;
                    break;
                case AttributedPart.ColorizableParts.GenderNeuter:
                    color = Theme.NeuterColor;
                    break;
                case AttributedPart.ColorizableParts.GenderFeminine:
                    color = Theme.FeminineColor;
                    break;
                case AttributedPart.ColorizableParts.Pronoun:
                    color = Theme.PronounColor;
                    break;
                case AttributedPart.ColorizableParts.Indeclinable:
                    color = Theme.IndeclinableColor;
                    break;
                case AttributedPart.ColorizableParts.Verb:
                    color = Theme.VerbColor;
                    break;
                case AttributedPart.ColorizableParts.Tooltip:
                    color = Theme.TooltipColor;
                    break;
            }
            return color;
        }
    }
}
