/*
 * Lets the words-search page toggle a loading flag and clear its word list.
 */
namespace IxvaLia.Core.Interfaces.PageExtensions
{
    public interface IWordsSearchPageExtension
    {
        bool IsLoading { get; set; }
        
        void ClearWordsList();
    }
}
