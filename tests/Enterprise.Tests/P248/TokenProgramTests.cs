using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using UiPath.Orchestrator.Resources.Enums;
using Xunit;

namespace Enterprise.Tests.P248
{
    [Collection(ProgramHost.Collection)]
    public class TokenProgramTests
    {
        [Fact]
        public async Task The_token_actions_answer_from_their_controller_with_the_identity_provider_and_the_log_dashboard_off()
        {
            var client = await ProgramHost.ClientAsync();

            // The JSON and the form request are refused by the controller's own check of the feature.
            foreach (var content in new HttpContent[] { JsonContent.Create(new { grant_type = "client_credentials" }), new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "client_credentials" }) })
            {
                var response = await client.PostAsync("/api/auth/oauth/token", content);
                Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
                Assert.Equal("The identity provider feature is not enabled.", (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("message").GetString());
            }

            // The dashboard's sign-on: no dashboard is configured, so no redirect is taken.
            var signOn = await client.GetAsync("/api/auth/oauth/token?response_type=id_token&redirect_uri=https%3A%2F%2Fdashboard.local%2F&login_hint=x");
            Assert.Equal(HttpStatusCode.BadRequest, signOn.StatusCode);
            Assert.Equal((int)ErrorCode.KibanaIntegrationMisconfigured, (await signOn.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("errorCode").GetInt32());
        }
    }
}
