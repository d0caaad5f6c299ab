/*
 * Describes one source dictionary by title and language, with a selection flag. The constructor
 * sets all three, and the public setters allow later changes.
 */
using IxvaLia.Core.Comparers;
using Newtonsoft.Json;
using IxvaLia.Core.Extensions;
using IxvaLia.LocalDB;

namespace IxvaLia.Core.Models
{
	public class DictOrigin
	{
        public string Title { get; set; }

        public string Language { get; set; }

        public bool Selected { get; set; }

        public DictOrigin(string title, string language, bool selected)
        {
            Title = title;
            Language = language;
            Selected = selected;
        }
    }
}
