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
    /// The ErrorLogsMonitoring operations, sent through the Client20_4 client.
    /// </summary>
    internal partial class ErrorLogsMonitoring : IServiceOperations<WebApiClient>, IErrorLogsMonitoring
    {
        public ErrorLogsMonitoring(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<IList<ErrorLog>>> GetErrorLogsForRobotsWithHttpMessagesAsync(int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), System.DateTime? pagingafterTimeStamp = default(System.DateTime?), long? pagingafterId = default(long?), System.DateTime? pagingbeforeTimeStamp = default(System.DateTime?), long? pagingbeforeId = default(long?), int? paginglimit = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/ErrorLogsMonitoring/GetErrorLogsForRobots")
                .Query("filters.robotType", filtersrobotType)
                .Query("filters.environmentId", filtersenvironmentId)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Query("paging.afterTimeStamp", pagingafterTimeStamp)
                .Query("paging.afterId", pagingafterId)
                .Query("paging.beforeTimeStamp", pagingbeforeTimeStamp)
                .Query("paging.beforeId", pagingbeforeId)
                .Query("paging.limit", paginglimit)
                .Query("paging.timeFrameMinutes", pagingtimeFrameMinutes)
                .Query("paging.entityIds", pagingentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<IList<ErrorLog>>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<IList<ErrorLog>>> GetErrorLogsForProcessesWithHttpMessagesAsync(long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), System.DateTime? pagingafterTimeStamp = default(System.DateTime?), long? pagingafterId = default(long?), System.DateTime? pagingbeforeTimeStamp = default(System.DateTime?), long? pagingbeforeId = default(long?), int? paginglimit = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/ErrorLogsMonitoring/GetErrorLogsForProcesses")
                .Query("filters.environmentId", filtersenvironmentId)
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Query("paging.afterTimeStamp", pagingafterTimeStamp)
                .Query("paging.afterId", pagingafterId)
                .Query("paging.beforeTimeStamp", pagingbeforeTimeStamp)
                .Query("paging.beforeId", pagingbeforeId)
                .Query("paging.limit", paginglimit)
                .Query("paging.timeFrameMinutes", pagingtimeFrameMinutes)
                .Query("paging.entityIds", pagingentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<IList<ErrorLog>>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<IList<ErrorLog>>> GetErrorLogsForQueuesWithHttpMessagesAsync(bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), System.DateTime? pagingafterTimeStamp = default(System.DateTime?), long? pagingafterId = default(long?), System.DateTime? pagingbeforeTimeStamp = default(System.DateTime?), long? pagingbeforeId = default(long?), int? paginglimit = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/ErrorLogsMonitoring/GetErrorLogsForQueues")
                .Query("filters.includeSubfolders", filtersincludeSubfolders)
                .Query("filters.timeFrameMinutes", filterstimeFrameMinutes)
                .Query("filters.entityIds", filtersentityIds)
                .Query("paging.afterTimeStamp", pagingafterTimeStamp)
                .Query("paging.afterId", pagingafterId)
                .Query("paging.beforeTimeStamp", pagingbeforeTimeStamp)
                .Query("paging.beforeId", pagingbeforeId)
                .Query("paging.limit", paginglimit)
                .Query("paging.timeFrameMinutes", pagingtimeFrameMinutes)
                .Query("paging.entityIds", pagingentityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<IList<ErrorLog>>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<BulkOperationResponseDtoInt64>> DismissErrorsBulkWithHttpMessagesAsync(IList<long?> entityIds, long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (entityIds == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "entityIds");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/ErrorLogsMonitoring/DismissErrorsBulk")
                .WithBody(entityIds)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<BulkOperationResponseDtoInt64>(request, customHeaders, cancellationToken);
        }
    }
}
