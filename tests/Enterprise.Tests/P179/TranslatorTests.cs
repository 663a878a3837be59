using System.Globalization;
using UiPath.IdentityServer.Resources;
using Xunit;

namespace Enterprise.Tests.P179
{
    public class TranslatorTests
    {
        private static readonly CultureInfo French = CultureInfo.GetCultureInfo("fr-FR");

        [Fact]
        public void GetTranslatedMessage_FormatsTheTemplateWithTheArguments()
        {
            Assert.Equal("User bob is locked out.", Translator.GetTranslatedMessage(French, "LockedOut", "bob"));
        }

        [Fact]
        public void GetTranslatedMessage_WithoutArguments_ReturnsTheRawTemplate()
        {
            Assert.Equal("User {0} is locked out.", Translator.GetTranslatedMessage(French, "LockedOut"));
        }

        [Fact]
        public void UnknownKey_GivesNull_EvenAfterTheInvariantFallback()
        {
            Assert.Null(Translator.GetTranslatedMessage(French, "NoSuchKey", "x"));
            Assert.Null(Translator.GetTranslatedMessageOrDefault(French, "NoSuchKey", "x"));
        }
    }
}
