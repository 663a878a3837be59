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
    /// The TestSupport operations, sent through the Client20_4 client.
    /// </summary>
    internal partial class TestSupport : IServiceOperations<WebApiClient>, ITestSupport
    {
        public TestSupport(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse> PauseSystemJobWithHttpMessagesAsync(string jobId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (jobId == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "jobId");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/TestSupport/PauseSystemJob")
                .Query("jobId", jobId);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> ResumeSystemJobWithHttpMessagesAsync(string jobId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (jobId == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "jobId");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/TestSupport/ResumeSystemJob")
                .Query("jobId", jobId);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> RunSystemJobWithHttpMessagesAsync(string jobId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (jobId == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "jobId");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/TestSupport/RunSystemJob")
                .Query("jobId", jobId);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> RunUserJobWithHttpMessagesAsync(string jobId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (jobId == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "jobId");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/TestSupport/RunUserJob")
                .Query("jobId", jobId);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<long?>> SendPlainNotificationDefferedWithHttpMessagesAsync(string message, long userId, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (message == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "message");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/TestSupport/SendPlainNotificationDeffered")
                .Query("message", message)
                .Query("userId", userId);
            return Client.SendAsync<long?>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<int?>> RunBackgroundTasksForServiceInstanceIdWithHttpMessagesAsync(System.Guid serviceInstanceId, string backgroundTaskQueue = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/TestSupport/RunBackgroundTasksForServiceInstanceId")
                .Query("serviceInstanceId", serviceInstanceId)
                .Query("backgroundTaskQueue", backgroundTaskQueue);
            return Client.SendAsync<int?>(request, customHeaders, cancellationToken);
        }
    }
}
