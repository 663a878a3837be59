namespace UiPath.Web.Client20_10
{
    using Microsoft.Rest;
    using System;
    using Models;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    public partial interface IManagement
    {
        Task<HttpOperationResponse<IList<BackgroundTasksDescriptorDto>>> GetBackgroundTasksDescriptorsWithHttpMessagesAsync(int? tenantId = default(int?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<OptionalServiceTablesDto>> GetOptionalServiceTablesWithHttpMessagesAsync(OptionalServiceName? optionalServiceName = default(OptionalServiceName?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<IList<TableDto>>> GetTablesWithHttpMessagesAsync(Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<ToolVersionDto>> GetToolVersionWithHttpMessagesAsync(Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
