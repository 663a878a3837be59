/*
 * Base for the Azure DevOps client that feeds the connector base class its URL and token from
 * ClientConfiguration. These are read at use time, so a swapped configuration takes effect on the
 * next request. Responses are checked with the token-aware validation in ExtensionMethods.
 */
using System.Net.Http;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Connectors.Api.Client;

namespace UiPath.TestManagementHub.AzureDevOps.Api;

public abstract class AzureDevOpsHttpClient : ConnectorHttpClient
{
    public IAzureDevOpsConfiguration ClientConfiguration { get; set; }

    protected string Project => ClientConfiguration.Project;
    /// <summary>
    /// An empty user name, then a colon, then the token.
    /// </summary>
    protected override string AuthorizationHeaderValue => $":{ClientConfiguration.PAT}";
    protected override string BaseUrl => ClientConfiguration.Url;

    protected AzureDevOpsHttpClient(IHttpClientFactory clientFactory, string clientName) : base(clientFactory, clientName)
    {
    }

    protected override async Task ValidateResponseAsync(HttpResponseMessage response)
    {
        await response.ValidateResponseAsync();
    }
}
