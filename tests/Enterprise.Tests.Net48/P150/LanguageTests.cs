using UiPath.TorvaVio.Language;
using Xunit;

namespace Enterprise.Tests.P150
{
    public class LanguageTests
    {
        [Fact]
        public void English_words_are_checked_against_the_shipped_word_list_and_other_languages_pass()
        {
            var checker = SpellCheck.Checker;

            Assert.True(checker.IsSpelledCorrectly("Invoice", "eng"));
            Assert.True(checker.IsSpelledCorrectly("amount,", "eng"));
            Assert.False(checker.IsSpelledCorrectly("invoxce", "eng"));
            Assert.True(checker.IsSpelledCorrectly("invoxce", "fra"));
        }

        [Fact]
        public void The_language_of_a_text_is_found_from_the_shipped_profiles_and_empty_text_is_undetermined()
        {
            var detector = SpellCheck.Language;

            Assert.Equal("eng", detector.Detect("Please check the total of this invoice before the payment is sent to the customer."));
            Assert.Equal("deu", detector.Detect("Bitte prüfen Sie die Rechnung, bevor die Zahlung an den Kunden geschickt wird."));
            Assert.Equal(SpellCheck.UnknownLanguage, detector.Detect("12345 !!"));
        }
    }
}
