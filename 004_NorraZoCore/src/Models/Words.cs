namespace NorraZo.Core.Models
{
    public class BaseWord
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// One dictionary article of a word, as the local database and the article formatting use it.
    /// </summary>
    public class ExtendedWord
    {
        public int Id { get; set; }
        public string DevaWord { get; set; }
        public string IastWord { get; set; }
        public string ArticleWord { get; set; }
        public string Origin { get; set; }
        public string Language { get; set; }
        public string Translation { get; set; }
        public int Hom { get; set; }
        public string NounGrammar { get; set; }
        public string Parts { get; set; }
        public string Conjugations { get; set; }
        public bool IsCompound { get; set; }
    }
}
