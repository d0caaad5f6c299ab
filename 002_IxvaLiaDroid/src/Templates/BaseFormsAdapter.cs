/*
 * Builds the rows of a list from grammar sets. Each set can get an optional title row for its
 * word, followed by one row per grammar form showing that form's base word and formatted grammar.
 * The constructor fills two parallel collections: Grammar holds each row's display text and Words
 * holds each row's base word, so index i means the same row in both. GetItemViewType tells header
 * rows from form rows by the Grammar text, and GetView inflates the matching layout.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using Java.Lang;
using IxvaLia.Core;
using IxvaLia.Core.Models;
using IxvaLia.Core.Services;
using IxvaLia.Droid.Services;
using NorraZo.Core.Services;
using Object = Java.Lang.Object;

namespace IxvaLia.Droid.Templates
{
    public class BaseFormsAdapter : BaseAdapter
    {
        /// <summary>
        /// Taken from the context once in the constructor and used for every row GetView inflates.
        /// </summary>
        private readonly LayoutInflater inflater;

        private const int headerType = 0;
        private const int itemType = 1;

        /// <summary>
        /// Holds one entry per row, in the same order as Grammar. Count reads only this collection,
        /// so the two must always grow together.
        /// </summary>
        public ObservableCollection<string> Words { get; set; }

        ObservableCollection<string> Grammar { get; set; }

        public BaseFormsAdapter(Context context, IEnumerable<SimpleGrammarSet> words, bool showTitles)
        {
            inflater = context.GetSystemService("layout_inflater") as LayoutInflater;
            Words = new ObservableCollection<string>();
            Grammar = new ObservableCollection<string>();
            foreach (var item in words)
            {
                // With titles on, the set's word is added to both collections as a row of its own.
                // A title contains no separator, which is how GetItemViewType later recognises it
                // as a header.
                if (showTitles)
                {
                    Grammar.Add(item.Word);
                    Words.Add(item.Word);
                }

                foreach (var word in item.Grammar)
                {
                    // The script setting is read here, once, so form rows keep the script that was
                    // in force when the adapter was built. Header text is converted later, in
                    // GetView, and follows the current setting.
                    var initForm = Settings.PreferableScript == SanskritScript.Devanagari ? word.BaseWord : word.BaseWord.ToTranscription();

                    // Verb, participle and indeclinable forms are marked with √. For a base form b
                    // and grammar text g the row reads "√b - g"; any other form reads "b - g".
                    if (word.Parts.Contains("verb") || word.Parts.Contains("participle") || word.Parts.Contains("indeclinable"))
                    {
                        Grammar.Add("√" + initForm + " - " + word.FormattedGrammar);
                    }
                    else
                    {
                        Grammar.Add(initForm + " - " + word.FormattedGrammar);
                    }
                    Words.Add(word.BaseWord);
                }
            }
        }

        public override int GetItemViewType(int position)
        {
            // Every form row contains " - ", so only title rows can lack a space. A title word
            // that itself held a space would be shown as a form row.
            if (!Grammar[position].Contains(" "))
            {
                return headerType;
            }
            return itemType;
        }

        public override int Count
        {
            get
            {
                if(Words != null)
                {
                    return Words.Count();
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
            int type = GetItemViewType(position);
            View view = null;

            switch (type)
            {
                case headerType:
                    view = inflater.Inflate(Resource.Layout.item_base_title, null);
                    // Marking each touch as handled consumes it on the header row, so the header
                    // gets no press handling of its own.
                    view.Touch += (s, e) =>
                    {
                        e.Handled = true;
                    };
                    var txtHeader = view.FindViewById<TextView>(Resource.Id.txtTitle);
                    var header = Settings.PreferableScript == SanskritScript.Devanagari ? Grammar[position] : Grammar[position].ToTranscription();
                    txtHeader.Text = header;
                    break;
                case itemType:
                    view = inflater.Inflate(Resource.Layout.item_base_list, null);
                    var txt = view.FindViewById<TextView>(Resource.Id.txtBase);

                    // The full row text, including the base form and its grammar, is handed over
                    // for colouring. The result is set as a spannable buffer so its styling is
                    // kept.
                    SpannableStringBuilder content = TextServiceAndroid.GetColoredBaseForm(Grammar.ElementAt(position), true);
                    txt.SetText(content, TextView.BufferType.Spannable);
                    break;
            }

            return view;
        }

    }
}
