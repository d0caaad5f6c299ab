/*
 * Shows a declension table: a title row of column names, then one row per case with singular, dual
 * and plural forms. The constructor assembles the rows and then measures every cell's text with
 * the same paint and font size that GetView uses. This yields one fixed width per column, shared
 * by all rows, plus an even share of any spare screen width for the separators. GetView then
 * inflates each row and applies that text, size, colour and those widths, so the columns line up
 * from row to row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using IxvaLia.Core;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;
using static IxvaLia.Droid.Services.Designer;
using NorraZo.Core.Services;
using Object = Java.Lang.Object;

namespace IxvaLia.Droid.Templates
{
    public class DeclensionAdapter : BaseAdapter
    {
        /// <summary>
        /// Index 0 is always the title row. Case rows follow, with the vocative last when it is
        /// kept.
        /// </summary>
        List<DeclDevaList> declensionList;
        LayoutInflater layoutInflater;
        /// <summary>
        /// These widths are in pixels. They are set once in the constructor and reused by every
        /// GetView call.
        /// </summary>
        int CaseWidth;
        int SingWidth;
        int DualWidth;
        int PluralWidth;
        /// <summary>
        /// Stays 0 when the columns leave no spare width; GetView then leaves the separators at
        /// their layout width.
        /// </summary>
        int SeparatorWidth;
        float fontSize;
        


        /// <summary>
        /// The caller passes padding as the pixel width its own container takes from the screen,
        /// and it is subtracted from the space the columns may fill.
        /// </summary>
        public DeclensionAdapter(Context context, ObservableCollection<DeclDevaList> items, int padding)
        {
            declensionList = new List<DeclDevaList>();
            var titleCase = GetDeclensionGrammar(0, null);
            var titleSing = GetDeclensionGrammar(0, SanNumberLatin.Singular);
            var titleDual = GetDeclensionGrammar(0, SanNumberLatin.Dual);
            var titlePlural = GetDeclensionGrammar(0, SanNumberLatin.Plural);
            // The title row is marked with DeclNum -1. Both of its case fields hold the "case"
            // column title, and its number fields hold the three column titles in the grammar
            // script.
            declensionList.Add(new DeclDevaList() { Decl = titleCase, DeclRoma = titleCase, Singular = titleSing, Dual = titleDual, Plural = titlePlural, DeclNum = -1 });


            // Every non-vocative row is kept in the order the caller gave.
            declensionList.AddRange(items.Where(i => i.DeclNum != 8));
            // Only the first vocative (DeclNum 8) is looked at. It is appended only when all three
            // of its forms are non-blank; otherwise the table has no vocative row at all.
            if (items.Any(i => i.DeclNum == 8))
            {
                var voc = items.First(i => i.DeclNum == 8);
                if (!string.IsNullOrWhiteSpace(voc.Singular) && !string.IsNullOrWhiteSpace(voc.Dual) && !string.IsNullOrWhiteSpace(voc.Plural))
                {
                    declensionList.Add(voc);
                }
            }

            declensionList.OrderBy(i => i.DeclNum);




            layoutInflater = context.GetSystemService("layout_inflater") as LayoutInflater;
            // A throwaway row is inflated so that its mock cell's paint, set to the display size,
            // can measure text exactly as it will be drawn.
            var view = layoutInflater.Inflate(Resource.Layout.item_declination, null, false);
            
            var localmaxCaseWidth = 0;
            var localmaxSingWidth = 0;
            var localmaxDualWidth = 0;
            var localmaxPluralWidth = 0;

            var metrics = new DisplayMetrics();
            (context as Activity).WindowManager.DefaultDisplay.GetMetrics(metrics);

            int width = metrics.WidthPixels;
            int height = metrics.HeightPixels;



            // Portrait screens, where height exceeds width, get 14sp text and landscape screens
            // get 18sp. GetView applies the same size, so the measured widths stay valid.
            if (height > width)
            {
                fontSize = 14;
            }
            else
            {
                fontSize = 18;
            }
            // One Rect is reused for every measurement; each GetTextBounds call overwrites it.
            var bounds = new Rect();


            TextView mockSingText = view.FindViewById(Resource.Id.txtMockSing) as TextView;
            mockSingText.SetTextSize(ComplexUnitType.Sp, fontSize);
            var paint = mockSingText.Paint;

            foreach (var i in declensionList)
            {
                string titleText = "";
                // The title row shows its own text. Other rows are measured with the label GetView
                // will put in their case cell.
                if (i.DeclNum == -1)
                {
                    titleText = i.Decl;
                }
                else
                {
                    titleText = GetDeclensionGrammar(i.DeclNum, null);
                }

                // Built the same way GetView builds the cells, so the measured string matches the
                // shown one. Plural has only two variant slots.
                var singText = TextService.MakeComplexDeclensionForm(i.Singular, i.Singular2, i.Singular3);
                var dualText = TextService.MakeComplexDeclensionForm(i.Dual, i.Dual2, i.Dual3);
                var plText = TextService.MakeComplexDeclensionForm(i.Plural, i.Plural2, null);

                // The header row is shown as it is, so it is measured untransliterated too.
                if (Settings.PreferableScript == SanskritScript.Latin && i.DeclNum != -1)
                {
                    singText = singText.ToTranscription();
                    dualText = dualText.ToTranscription();
                    plText = plText.ToTranscription();
                }

                // The four passes cover the case, singular, dual and plural columns, and each
                // keeps a running maximum over all rows.
                for (int j = 0; j < 4; j++)
                {

                    switch (j)
                    {

                        case 0:
                            // GetTextBounds gives the tight pixel box of the glyphs, so its width
                            // is the ink width without extra spacing.
                            paint.GetTextBounds(titleText, 0, titleText.Length, bounds);
                            int bound = bounds.Width();
                            if (bound > localmaxCaseWidth)
                            {
                                localmaxCaseWidth = bound;
                            }
                            break;
                        case 1:
                            paint.GetTextBounds(singText, 0, singText.Length, bounds);
                            int bound1 = bounds.Width();
                            if (bound1 > localmaxSingWidth)
                            {
                                localmaxSingWidth = bound1;
                            }
                            break;
                        case 2:
                            paint.GetTextBounds(dualText, 0, dualText.Length, bounds);
                            int bound2 = bounds.Width();
                            if (bound2 > localmaxDualWidth)
                            {
                                localmaxDualWidth = bound2;
                            }
                            break;
                        case 3:
                            paint.GetTextBounds(plText, 0, plText.Length, bounds);
                            int bound3 = bounds.Width();
                            if (bound3 > localmaxPluralWidth)
                            {
                                localmaxPluralWidth = bound3;
                            }
                            break;
                    }
                }
            }
            // The space available is the screen width minus 20dp and minus the caller's padding.
            // For example, a 1080-pixel-wide screen at density 3 with padding 40 leaves 1080 - 60
            // - 40 = 980 pixels.
            var maxWidth = (metrics.WidthPixels - (int)(metrics.Density * 20)) - padding;
            // Each column gets a fixed 20-pixel margin on top of its widest text.
            CaseWidth = localmaxCaseWidth + 20;
            SingWidth = localmaxSingWidth + 20;
            DualWidth = localmaxDualWidth + 20;
            PluralWidth = localmaxPluralWidth + 20;

            // Spare width is split evenly over the three separators. For example, 980 available
            // minus columns of 200+250+250+250 leaves 30, so each separator gets 10; with integer
            // division a remainder of up to 2 pixels goes unused.
            var leftWidth = maxWidth - (CaseWidth + SingWidth + DualWidth + PluralWidth);
            if (leftWidth > 0)
            {
                SeparatorWidth = leftWidth / 3;
            }
        }

        /// <summary>
        /// Returns a label in the grammar script, not the word script. Index 0 gives column titles:
        /// the "case" title when number is null, otherwise the title for that number. Indices 1 to
        /// 8 give the name of the matching case enum member. Any other index, or a script not
        /// listed, returns null.
        /// </summary>
        string GetDeclensionGrammar(int vibhaktiInd, SanNumberLatin? number)
        {
            string str = null;
            switch (Settings.GrammarScript)
            {
                case SanskritScript.Devanagari:
                    switch (vibhaktiInd)
                    {
                        case 0:
                            if (number == null)
                            {
                                str = "विभक्ति";
                            }
                            else
                            {
                                switch (number)
                                {
                                    case SanNumberLatin.Singular:
                                        str = "एकवचनम्";
                                        break;
                                    case SanNumberLatin.Dual:
                                        str = "द्विवचनम्";
                                        break;
                                    case SanNumberLatin.Plural:
                                        str = "बहुवचनम्";
                                        break;

                                }
                            }
                            break;
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                            // Casting the index to the enum and calling ToString yields the
                            // member's name as the label.
                            str = ((Vibhakti)vibhaktiInd).ToString(); break;
                    }
                    break;
                case SanskritScript.Latin:
                    switch (vibhaktiInd)
                    {
                        case 0:
                            if (number == null)
                            {
                                str = "Case";
                            }
                            else
                            {
                                switch (number)
                                {
                                    case SanNumberLatin.Singular:
                                        str = "Singular";
                                        break;
                                    case SanNumberLatin.Dual:
                                        str = "Dual";
                                        break;
                                    case SanNumberLatin.Plural:
                                        str = "Plural";
                                        break;
                                }
                            }
                            break;
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                            str = ((VibhaktiLatin)vibhaktiInd).ToString(); break;
                    }
                    break;
            }

            return str;
        }

        public override int Count
        {
            get
            {
                if (declensionList != null)
                {
                    // Counts the title row as well, so a table with seven cases and a kept
                    // vocative has nine rows.
                    return declensionList.Count();
                }
                return 0;
            }
        }

        public override Object GetItem(int position)
        {
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;

            view = layoutInflater.Inflate(Resource.Layout.item_declination, parent, false);
            var item = GetItemAt(position);
            TextView txtCase = view.FindViewById(Resource.Id.txtMockSing) as TextView;
            TextView txtSing = view.FindViewById(Resource.Id.sing) as TextView;
            TextView txtDual = view.FindViewById(Resource.Id.dual) as TextView;
            TextView txtPlural = view.FindViewById(Resource.Id.plural) as TextView;

            var caseText = "";
            var singText = "";
            var dualText = "";
            var plText = "";

            // The title row's texts are already labels and are shown as they are, without
            // transcription.
            if (position == 0)
            {
                caseText = item.Decl;
                singText = item.Singular;
                dualText = item.Dual;
                plText = item.Plural;
            }
            else
            {
                if (Settings.GrammarScript == SanskritScript.Devanagari)
                {
                    caseText = ((Vibhakti)position).ToString();
                }
                else
                {
                    caseText = ((VibhaktiLatin)position).ToString();
                }
                // Case rows join each number's variants into one cell text and are transcribed
                // when Latin is the preferred script, exactly as in the constructor's measurement.
                singText = TextService.MakeComplexDeclensionForm(item.Singular, item.Singular2, item.Singular3);
                dualText = TextService.MakeComplexDeclensionForm(item.Dual, item.Dual2, item.Dual3);
                plText = TextService.MakeComplexDeclensionForm(item.Plural, item.Plural2, null);
                if (Settings.PreferableScript == SanskritScript.Latin)
                {
                    singText = singText.ToTranscription();
                    dualText = dualText.ToTranscription();
                    plText = plText.ToTranscription();
                }
            }


            // Non-title rows take their case label from DeclNum, the same label the constructor
            // measured.
            if (item.DeclNum == -1)
            {
                txtCase.Text = caseText;
            }
            else
            {
                txtCase.Text = GetDeclensionGrammar(item.DeclNum, null);
            }

            txtSing.Text = singText;
            txtDual.Text = dualText;
            txtPlural.Text = plText;

            // The same font size as in the measurement is applied to all four cells.
            txtCase.SetTextSize(ComplexUnitType.Sp, fontSize);
            txtSing.SetTextSize(ComplexUnitType.Sp, fontSize);
            txtDual.SetTextSize(ComplexUnitType.Sp, fontSize);
            txtPlural.SetTextSize(ComplexUnitType.Sp, fontSize);

            // The title row is coloured as a whole to set it apart from the forms.
            if (position == 0)
            {
                txtCase.SetTextColor(Theme.DictOriginColor);
                txtSing.SetTextColor(Theme.DictOriginColor);
                txtDual.SetTextColor(Theme.DictOriginColor);
                txtPlural.SetTextColor(Theme.DictOriginColor);
            }

            // Position 8 is the ninth row, which is the vocative when seven case rows precede it.
            // Only its three form cells get the vocative colour; its label keeps the default
            // colour.
            if (position == 8)
            {
                Color vocativeColor = Theme.SambodhanaColor;
                txtSing.SetTextColor(vocativeColor);
                txtDual.SetTextColor(vocativeColor);
                txtPlural.SetTextColor(vocativeColor);
            }

            // Every row gets the same fixed column widths, which is what keeps the cells aligned
            // across rows.
            txtCase.SetWidth(CaseWidth);
            txtSing.SetWidth(SingWidth);
            txtDual.SetWidth(DualWidth);
            txtPlural.SetWidth(PluralWidth);

            // Separators are resized only when spare width was found. Otherwise they keep the
            // width from the layout.
            if (SeparatorWidth > 0)
            {
                view.FindViewById<TextView>(Resource.Id.separCase).SetWidth(SeparatorWidth);
                view.FindViewById<TextView>(Resource.Id.separSing).SetWidth(SeparatorWidth);
                view.FindViewById<TextView>(Resource.Id.separDual).SetWidth(SeparatorWidth);
            }

            return view;
        }

        /// <summary>
        /// Indexes the list directly, so a position outside 0 to Count-1 throws.
        /// </summary>
        public DeclDevaList GetItemAt(int position)
        {
            return declensionList[position];
        }
    }
}
