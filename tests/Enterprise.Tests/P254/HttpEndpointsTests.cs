using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Enterprise.Tests.P231;
using Xunit;

namespace Enterprise.Tests.P254;

/// <summary>
/// The module's endpoints over HTTP, as the web program (231) serves them: its own host on the
/// test server, shared with the web program's tests. The hub database and the identity server are
/// not there, so a request gets as far as the endpoint's own sign-in and licence policy.
/// </summary>
[Collection(nameof(WebApiProgramTests))]
public class HttpEndpointsTests
{
    [Fact]
    public async Task The_test_case_patch_is_routed_to_its_endpoint_which_refuses_anonymous_callers_and_callers_that_are_no_licensed_user()
    {
        var host = await WebApiHost.SharedAsync();
        var address = $"/api/v2/{Guid.NewGuid()}/testcases/{Guid.NewGuid()}";
        HttpRequestMessage Patch(string token = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Patch, address)
            {
                Content = new StringContent("[{\"op\":\"replace\",\"path\":\"/name\",\"value\":\"Pay by cash\"}]", Encoding.UTF8, "application/json")
            };
            if (token != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            return request;
        }

        var anonymous = await host.Client.SendAsync(Patch());
        var application = await host.Client.SendAsync(Patch(WebApiProgramTests.TaskCaptureToken(WebApiHost.TaskCaptureKey)));
        var unknown = await host.Client.SendAsync(new HttpRequestMessage(HttpMethod.Patch, address + "/steps/none"));

        Assert.Equal((HttpStatusCode.Unauthorized, HttpStatusCode.Forbidden, HttpStatusCode.NotFound), (anonymous.StatusCode, application.StatusCode, unknown.StatusCode));
    }
}
