using System.Linq;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.Services;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Resources.Client;
using Xunit;

namespace Enterprise.Tests.P149
{
    /// <summary>
    /// The language list, the client's UI texts and the acr_values parsing that the web program's
    /// language controller, UI and sign-in pages rest on.
    /// </summary>
    public class LocalizationTests
    {
        [Fact]
        public void EnabledLanguagesAreTheKnownCulturesOfTheSetting_EachOnce()
        {
            var settings = new AppSettings { LocalizationSettings = new LocalizationSettings { EnabledLanguages = "EN, fr,EN,xx-nowhere" } };
            var languages = new LanguageService(Options.Create(settings));
            languages.ResetLanguageCache();

            Assert.Equal(new[] { "en", "fr" }, languages.GetAll().Select(l => l.Code).OrderBy(c => c));
        }

        [Fact]
        public void ClientTranslationsOfACultureWithoutItsOwnTextsAreTheNeutralClientResources()
        {
            var texts = new TranslationService().GetClientTranslations("fr");

            Assert.Equal(Resource_Client.access_token_generate_token, texts["access_token_generate_token"]);
        }

        [Fact]
        public void AcrValuesAreReadFromTheReturnUrl_AndABadListGivesNone()
        {
            var splitter = new UrlSplitterService(NullLogger<UrlSplitterService>.Instance);

            var values = splitter.GetAcrValuesFromReturnUrl("/connect/authorize/callback?client_id=web&acr_values=tenant%3Aacme%20idp%3Aoidc%3Aeu");

            Assert.Equal("acme", values["tenant"]);
            Assert.Equal("oidc:eu", values["idp"]);
            Assert.Empty(splitter.GetAcrValues("tenant:a tenant:b"));
        }
    }
}
