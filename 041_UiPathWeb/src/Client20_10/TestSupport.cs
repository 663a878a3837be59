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

    /// <summary>
    /// The TestSupport operations, sent through the Client20_10 client.
    /// </summary>
    internal partial class TestSupport : IServiceOperations<WebApiClient>, ITestSupport
    {
        public TestSupport(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<long?>> EnqueueBackgroundTasksWithHttpMessagesAsync(string handlerName = default(string), int? tenantId = default(int?), BackgroundTaskQueueName? backgroundTaskQueue = default(BackgroundTaskQueueName?), string argsJson = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/TestSupport/EnqueueBackgroundTasks")
                .Query("handlerName", handlerName)
                .Query("tenantId", tenantId)
                .Query("backgroundTaskQueue", backgroundTaskQueue)
                .Query("argsJson", argsJson);
            return Client.SendAsync<long?>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> PauseSystemJobWithHttpMessagesAsync(string jobId = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/TestSupport/PauseSystemJob")
                .Query("jobId", jobId);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> ClearPermissionsCacheWithHttpMessagesAsync(int? tenantId = default(int?), long? userId = default(long?), int? roleId = default(int?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/TestSupport/ClearPermissionsCache")
                .Query("tenantId", tenantId)
                .Query("userId", userId)
                .Query("roleId", roleId);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> RunSystemJobWithHttpMessagesAsync(string jobId = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/TestSupport/RunSystemJob")
                .Query("jobId", jobId);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> RunUserJobWithHttpMessagesAsync(string jobId = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/TestSupport/RunUserJob")
                .Query("jobId", jobId);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<int?>> RunBackgroundTasksForServiceInstanceIdWithHttpMessagesAsync(System.Guid? serviceInstanceId = default(System.Guid?), BackgroundTaskQueueName? backgroundTaskQueue = default(BackgroundTaskQueueName?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/TestSupport/RunBackgroundTasksForServiceInstanceId")
                .Query("serviceInstanceId", serviceInstanceId)
                .Query("backgroundTaskQueue", backgroundTaskQueue);
            return Client.SendAsync<int?>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<long?>> SendPlainNotificationDefferedWithHttpMessagesAsync(string message = default(string), long? userId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/TestSupport/SendPlainNotificationDeffered")
                .Query("message", message)
                .Query("userId", userId);
            return Client.SendAsync<long?>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> ResumeSystemJobWithHttpMessagesAsync(string jobId = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/TestSupport/ResumeSystemJob")
                .Query("jobId", jobId);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }
    }
}
