namespace UiPath.Web.Client20_4
{
    using Microsoft.Rest;
    using System;
    using Models;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The Management operations, sent through the Client20_4 client.
    /// </summary>
    internal partial class Management : IServiceOperations<WebApiClient>, IManagement
    {
        public Management(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<System.Collections.Generic.IList<UiPath.Web.Client20_10.Models.TableDto>>> GetTablesWithHttpMessagesAsync(Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/Management/GetTables");
            return Client.SendAsync<System.Collections.Generic.IList<UiPath.Web.Client20_10.Models.TableDto>>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<UiPath.Web.Client20_10.Models.ToolVersionDto>> GetToolVersionWithHttpMessagesAsync(Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/Management/GetToolVersion");
            return Client.SendAsync<UiPath.Web.Client20_10.Models.ToolVersionDto>(request, customHeaders, cancellationToken);
        }
    }
}
