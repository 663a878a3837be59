using UiPath.RobotJS.Shared;
using Xunit;

namespace Enterprise.Tests.P360
{
    public class ConsentTokenHelpersTests
    {
        [Fact]
        public void Protected_token_gives_back_its_user_and_consent_set()
        {
            var token = ConsentTokenHelpers.EncryptUserConsentToken(new UserConsentToken(@"DOMAIN\user", "site.example", 5));

            Assert.DoesNotContain("user", token);
            Assert.Equal(@"DOMAIN\user", ConsentTokenHelpers.ExtractUserName(token));
            var read = ConsentTokenHelpers.DecryptUserConsentToken(token);
            Assert.Equal(@"DOMAIN\user", read.UserName);
            Assert.True(read.IsDomainAuthorized(@"domain\user", "site.example"));
        }

        [Fact]
        public void Malformed_token_reads_as_no_token()
        {
            Assert.Null(ConsentTokenHelpers.DecryptUserConsentToken(null));
            Assert.Null(ConsentTokenHelpers.DecryptUserConsentToken("no-separator"));
            Assert.Null(ConsentTokenHelpers.DecryptUserConsentToken("user:AQID"));
            Assert.Null(ConsentTokenHelpers.ExtractUserName("no-separator"));
        }
    }
}
