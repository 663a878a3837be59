using System;
using Newtonsoft.Json;
using UiPath.RobotJS.Shared;
using UiPath.RobotJS.Shared.Implementation;
using Xunit;

namespace Enterprise.Tests.P360
{
    public class ConsentTokenTests
    {
        [Fact]
        public void Registry_remembers_accepted_and_rejected_pairs_apart_ignoring_case()
        {
            var registry = new TokenRegistry();
            registry.AddAcceptedToken(new ConsentToken("site.example", "Code-1", 30));
            registry.AddRejectedToken(new ConsentToken("other.example", "code-2", 30));

            Assert.True(registry.IsAccepted("SITE.example", "code-1"));
            Assert.False(registry.IsAccepted("site.example", "code-2"));
            Assert.False(registry.IsRejected("site.example", "code-1"));
            Assert.True(registry.IsRejected("Other.Example", "CODE-2"));
        }

        [Fact]
        public void User_is_authorized_for_a_domain_only_by_an_unexpired_token_of_that_user()
        {
            var consent = new UserConsentToken(@"DOMAIN\User", "site.example", 30);
            consent.Tokens.Add(new ConsentToken("old.example", 0));

            Assert.True(consent.IsDomainAuthorized(@"domain\user", "Site.Example"));
            Assert.False(consent.IsDomainAuthorized(@"domain\other", "site.example"));
            Assert.False(consent.IsDomainAuthorized(@"domain\user", "old.example"));
            Assert.False(consent.IsDomainAuthorized(@"domain\user", "unknown.example"));
            Assert.Equal(30, consent.Tokens[0].DaysToExpiration);
        }

        [Fact]
        public void Consent_set_read_back_from_json_keeps_its_domains_and_expiries()
        {
            var consent = new UserConsentToken("user", "site.example", 10);
            consent.Tokens.Add(new ConsentToken("old.example", -1));

            var read = JsonConvert.DeserializeObject<UserConsentToken>(JsonConvert.SerializeObject(consent));

            Assert.Equal("user", read.UserName);
            Assert.Equal(2, read.Tokens.Count);
            Assert.Equal(consent.Tokens[0].Expiry, read.Tokens[0].Expiry);
            Assert.True(read.IsDomainAuthorized("USER", "site.example"));
            Assert.False(read.IsDomainAuthorized("user", "old.example"));
        }
    }
}
