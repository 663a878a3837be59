using System;
using UiPath.Orchestrator.Analytics.Core.Sisense;
using Xunit;

namespace Enterprise.Tests.P093
{
    public class SisenseApiHelperTests
    {
        [Fact]
        public void Api_addresses_are_built_under_the_base_address_and_chain_ids_fragments_and_a_query()
        {
            var api = new SisenseApiHelper("https://bi.example.test/");

            Assert.Equal("https://bi.example.test/api/v1/users/", api.Users.ToString());
            Assert.Equal("https://bi.example.test/api/users/", api.UsersV09.ToString());
            Assert.Equal("https://bi.example.test/api/roles/", api.Roles.ToString());
            Assert.Equal("https://bi.example.test/api/v2/ecm/", api.Ecm.ToString());
            Assert.Equal("https://bi.example.test/api/elasticubes/servers/", api.Servers.ToString());
            Assert.Equal("https://bi.example.test/api/v1/users/a%2Fb%3Fc/groups/", api.Users.WithId("a/b?c").AddFragment("groups").ToString());
            Assert.Equal("https://bi.example.test/api/v1/datasets/7", api.Datasets.WithId("7", trailingSlash: false).ToString());
            Assert.Equal("https://bi.example.test/api/v1/users/?email=a%26b%40x", api.Users.Query("fields", "id").Query("email", "a&b@x").ToString());
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        public void A_missing_base_address_is_refused_at_construction(string address)
        {
            var error = Assert.Throws<ArgumentException>(() => new SisenseApiHelper(address));
            Assert.Equal("SiSense base address was not configured", error.Message);
        }
    }
}
