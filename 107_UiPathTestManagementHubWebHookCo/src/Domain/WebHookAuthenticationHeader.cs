/*
 * Authentication header kinds, used to choose an IWebHookAuthenticationHandler through the
 * factory.
 */
namespace UiPath.TestManagementHub.WebHook.Connector.Domain;

public enum WebHookAuthenticationHeader
{
    None,
    Secret,
    HMACSHA256
}
