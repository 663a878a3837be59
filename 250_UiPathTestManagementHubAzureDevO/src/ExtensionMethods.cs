/*
 * Response checks for Azure DevOps calls. A 203 reply is turned into an HttpClientApiException
 * reporting an invalid personal access token, and then the general status check runs. A helper
 * lets callers recognise token failures from a caught exception.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.ApiClients;
using UiPath.TestManagementHub.Common.Exceptions;

namespace UiPath.TestManagementHub.AzureDevOps.Api;

public static class ExtensionMethods
{
    /// <summary>
    /// The order matters: 203 lies in the 2xx range, so it is rejected before the general success
    /// check runs.
    /// </summary>
    public static async Task ValidateResponseAsync(this HttpResponseMessage httpResponseMessage)
    {
        httpResponseMessage.EnsureValidPersonalAccessTokenResponse();
        await httpResponseMessage.EnsureSuccessStatusCodesAsync(true);
    }

    public static void EnsureValidPersonalAccessTokenResponse(this HttpResponseMessage httpResponseMessage)
    {
        if (httpResponseMessage.StatusCode == HttpStatusCode.NonAuthoritativeInformation)
        {
            throw new HttpClientApiException(
                $"The call to {httpResponseMessage.RequestMessage.RequestUri} failed with status {httpResponseMessage.StatusCode}. Invalid PersonalAccessToken.",
                httpResponseMessage.StatusCode);
        }
    }

    /// <summary>
    /// Treats both 203 and 401 as a bad token.
    /// </summary>
    public static bool HasInvalidPersonalAccessTokenStatusCode(this HttpClientApiException httpClientApiException)
    {
        return httpClientApiException.StatusCode == HttpStatusCode.NonAuthoritativeInformation 
               || httpClientApiException.StatusCode == HttpStatusCode.Unauthorized;
    }
}
