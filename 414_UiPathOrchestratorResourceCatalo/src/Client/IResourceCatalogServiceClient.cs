using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.ResourceCatalogService.Client.Models;

namespace UiPath.Orchestrator.ResourceCatalog.Client
{
    /// <summary>
    /// Tag calls of the resource catalog service, for an account, with optional extra headers and
    /// the tenant's key.
    /// </summary>
    public interface IResourceCatalogServiceClient
    {
        Task<HttpOperationResponse<LabelModelPaginationResult>> TagsGetListWithHttpMessagesAsync(string accountId, TagFilterModel filter, Dictionary<string, List<string>> customHeaders = null, string tenantKey = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<LabelModel>> TagsGetByIdentifierWithHttpMessagesAsync(Guid identifier, string accountId, Dictionary<string, List<string>> customHeaders = null, string tenantKey = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse<LabelModel>> TagsPostWithHttpMessagesAsync(string accountId, LabelModel model, Dictionary<string, List<string>> customHeaders = null, string tenantKey = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> TagsPutWithHttpMessagesAsync(string accountId, LabelModel model, Dictionary<string, List<string>> customHeaders = null, string tenantKey = null, CancellationToken cancellationToken = default);

        Task<HttpOperationResponse> TagsDeleteWithHttpMessagesAsync(string accountId, LabelDeleteModel model, Dictionary<string, List<string>> customHeaders = null, string tenantKey = null, CancellationToken cancellationToken = default);
    }
}
