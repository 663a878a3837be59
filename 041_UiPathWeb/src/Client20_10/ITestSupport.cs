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

    public partial interface ITestSupport
    {
        Task<HttpOperationResponse<long?>> EnqueueBackgroundTasksWithHttpMessagesAsync(string handlerName = default(string), int? tenantId = default(int?), BackgroundTaskQueueName? backgroundTaskQueue = default(BackgroundTaskQueueName?), string argsJson = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> PauseSystemJobWithHttpMessagesAsync(string jobId = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> ClearPermissionsCacheWithHttpMessagesAsync(int? tenantId = default(int?), long? userId = default(long?), int? roleId = default(int?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> RunSystemJobWithHttpMessagesAsync(string jobId = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> RunUserJobWithHttpMessagesAsync(string jobId = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<int?>> RunBackgroundTasksForServiceInstanceIdWithHttpMessagesAsync(System.Guid? serviceInstanceId = default(System.Guid?), BackgroundTaskQueueName? backgroundTaskQueue = default(BackgroundTaskQueueName?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<long?>> SendPlainNotificationDefferedWithHttpMessagesAsync(string message = default(string), long? userId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse> ResumeSystemJobWithHttpMessagesAsync(string jobId = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
