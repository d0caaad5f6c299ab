/*
 * A history entry: a word's id and display name with a favorites flag.
 */
namespace IxvaLia.Core.Models
{
    public class HistoryWord
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public bool InFavorites { get; set; }
    }
}
