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

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> PauseSystemJobWithHttpMessagesAsync(string jobId, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            if (jobId == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "jobId");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/TestSupport/PauseSystemJob")
                .Query("jobId", jobId);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> ResumeSystemJobWithHttpMessagesAsync(string jobId, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            if (jobId == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "jobId");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/TestSupport/ResumeSystemJob")
                .Query("jobId", jobId);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> RunSystemJobWithHttpMessagesAsync(string jobId, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            if (jobId == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "jobId");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/TestSupport/RunSystemJob")
                .Query("jobId", jobId);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> RunUserJobWithHttpMessagesAsync(string jobId, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            if (jobId == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "jobId");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/TestSupport/RunUserJob")
                .Query("jobId", jobId);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<long?>> SendPlainNotificationDefferedWithHttpMessagesAsync(string message, long userId, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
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

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<int?>> RunBackgroundTasksForServiceInstanceIdWithHttpMessagesAsync(System.Guid serviceInstanceId, string backgroundTaskQueue = default(string), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/TestSupport/RunBackgroundTasksForServiceInstanceId")
                .Query("serviceInstanceId", serviceInstanceId)
                .Query("backgroundTaskQueue", backgroundTaskQueue);
            return Client.SendAsync<int?>(request, customHeaders, cancellationToken);
        }
    }
}
