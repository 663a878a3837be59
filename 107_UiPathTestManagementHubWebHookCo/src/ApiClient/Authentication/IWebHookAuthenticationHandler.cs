/*
 * Contract for adding authentication to an outgoing request from a secret.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.WebHook.Connector.ApiClient.Authentication;

public interface IWebHookAuthenticationHandler
{
    Task AuthenticateAsync(HttpRequestMessage request, string secret);
}
