/*
 * Builds a webhook client bound to one URL and an insecure-SSL setting.
 */
namespace UiPath.TestManagementHub.WebHook.Connector.ApiClient;

public interface IWebHookHttpClientFactory
{
    IWebHookHttpClient CreateApiClient(string url, bool allowInsecureSsl);
}
