using Xunit;

namespace IxvaLia.Tests
{
    public class SearchScreenTests
    {
        [Fact]
        public void StartShowsTheSearchScreenAndTypingListsWords()
        {
            var output = Device.Run("screen", "type search अग्नि", "wait", "screen");

            Assert.Contains("== WordsSearchActivity", output);
            Assert.Contains("search: EditText \"अग्नि\"", output);
            Assert.Contains("txtWord: TextView \"अग्नि\"", output);
            Assert.Contains("txtWord: TextView \"अग्निहोत्र\"", output);
        }
    }
}
