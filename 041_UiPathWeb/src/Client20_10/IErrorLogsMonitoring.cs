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

    public partial interface IErrorLogsMonitoring
    {
        Task<HttpOperationResponse<BulkOperationResponseDtoOfInt64>> DismissErrorsBulkWithHttpMessagesAsync(IList<long?> body = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<IList<ErrorLog>>> GetErrorLogsForProcessesWithHttpMessagesAsync(long? filtersenvironmentId = default(long?), bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), System.DateTime? pagingafterTimeStamp = default(System.DateTime?), long? pagingafterId = default(long?), System.DateTime? pagingbeforeTimeStamp = default(System.DateTime?), long? pagingbeforeId = default(long?), int? paginglimit = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<IList<ErrorLog>>> GetErrorLogsForQueuesWithHttpMessagesAsync(bool? filtersincludeSubfolders = default(bool?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), System.DateTime? pagingafterTimeStamp = default(System.DateTime?), long? pagingafterId = default(long?), System.DateTime? pagingbeforeTimeStamp = default(System.DateTime?), long? pagingbeforeId = default(long?), int? paginglimit = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<IList<ErrorLog>>> GetErrorLogsForRobotsWithHttpMessagesAsync(int? filtersrobotType = default(int?), long? filtersenvironmentId = default(long?), int? filterstimeFrameMinutes = default(int?), IList<long?> filtersentityIds = default(IList<long?>), System.DateTime? pagingafterTimeStamp = default(System.DateTime?), long? pagingafterId = default(long?), System.DateTime? pagingbeforeTimeStamp = default(System.DateTime?), long? pagingbeforeId = default(long?), int? paginglimit = default(int?), int? pagingtimeFrameMinutes = default(int?), IList<long?> pagingentityIds = default(IList<long?>), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
