/*
 * Picks the handler that authenticates outgoing webhook requests for a given header type.
 */
using UiPath.TestManagementHub.WebHook.Connector.Domain;

namespace UiPath.TestManagementHub.WebHook.Connector.ApiClient.Authentication;

public interface IAuthenticationHandlerFactory
{
    IWebHookAuthenticationHandler Get(WebHookAuthenticationHeader authenticationHeaderType);
}
