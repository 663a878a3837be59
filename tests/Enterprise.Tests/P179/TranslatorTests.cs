using System.Globalization;
using UiPath.IdentityServer.Resources;
using Xunit;

namespace Enterprise.Tests.P179
{
    public class TranslatorTests
    {
        private static readonly CultureInfo French = CultureInfo.GetCultureInfo("fr-FR");

        [Fact]
        public void A_culture_without_its_own_texts_finds_the_key_in_the_neutral_ones_formatted_only_with_arguments()
        {
            var template = Translator.GetTranslatedMessage(French, "LockedOut");
            var message = Translator.GetTranslatedMessage(French, "LockedOut", "bob");

            Assert.NotNull(template);
            Assert.Equal(Translator.GetTranslatedMessage(CultureInfo.InvariantCulture, "LockedOut"), template);
            Assert.Equal(string.Format(template, "bob"), message);
            Assert.Contains("bob", message);
        }

        [Fact]
        public void UnknownKey_GivesNull_EvenAfterTheInvariantFallback()
        {
            Assert.Null(Translator.GetTranslatedMessage(French, "NoSuchKey", "x"));
            Assert.Null(Translator.GetTranslatedMessageOrDefault(French, "NoSuchKey", "x"));
        }
    }
}
