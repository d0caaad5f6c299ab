/*
 * Quiz models read from JSON. OneToManyQuizSet holds a word and its questions, each with
 * WordAnswer options, right and wrong counts and an answered flag. QuizSet reads the same keys but
 * holds QuestionAnswersWord items, each a word with its answers.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using IxvaLia.Core.Extensions;
using IxvaLia.LocalDB;
using NorraZo.Core.Models;

namespace IxvaLia.Core.Models
{
	public class OneToManyQuestion
    {
        [JsonProperty("text")]
        public string Question { get; set; }

        [JsonProperty("answers")]
        public ObservableCollection<WordAnswer> Answers { get; set; }

        [JsonProperty("idTranslation")]
        public int? IdTranslation { get; set; }

        [JsonProperty("rightCount")]
        public int RightCount { get; set; }

        [JsonProperty("wrongCount")]
        public int WrongCount { get; set; }

        /// <summary>
        /// No attribute and nullable, so it stays null until set, giving a third state besides true
        /// and false.
        /// </summary>
        public bool? IsAnsweredCorrect { get; set; }
    }

    public class QuestionAnswersWord
    {
        public string Word { get; set; }

        public ObservableCollection<WordAnswer> Answers { get; set; }
    }

    /// <summary>
    /// Without attributes, Newtonsoft matches keys to Answer and IsCorrect by name, ignoring case.
    /// </summary>
    public class WordAnswer
    {
        public string Answer { get; set; }

        public bool IsCorrect { get; set; }
    }

    public class OneToManyQuizSet
    {
        [JsonProperty("text")]
        public string Word { get; set; }

        [JsonProperty("questions")]
        public ObservableCollection<OneToManyQuestion> Questions { get; set; }

        /// <summary>
        /// Public and unattributed, so a JSON key named Error would still bind.
        /// </summary>
        public Error Error { get; set; }
    }

    /// <summary>
    /// Set of QuestionAnswersWord items; it shares the "text" and "questions" keys with OneToManyQuizSet.
    /// </summary>
    public class QuizSet
    {
        [JsonProperty("text")]
        public string Word { get; set; }

        [JsonProperty("questions")]
        public ObservableCollection<QuestionAnswersWord> Questions { get; set; }

        public Error Error { get; set; }
    }
}
