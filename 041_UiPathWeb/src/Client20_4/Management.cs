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

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<System.Collections.Generic.IList<UiPath.Web.Client20_10.Models.TableDto>>> GetTablesWithHttpMessagesAsync(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/Management/GetTables");
            return Client.SendAsync<System.Collections.Generic.IList<UiPath.Web.Client20_10.Models.TableDto>>(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<UiPath.Web.Client20_10.Models.ToolVersionDto>> GetToolVersionWithHttpMessagesAsync(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/Management/GetToolVersion");
            return Client.SendAsync<UiPath.Web.Client20_10.Models.ToolVersionDto>(request, customHeaders, cancellationToken);
        }
    }
}
