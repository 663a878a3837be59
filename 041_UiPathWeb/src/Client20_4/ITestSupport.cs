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

    public partial interface ITestSupport
    {
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> PauseSystemJobWithHttpMessagesAsync(string jobId, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> ResumeSystemJobWithHttpMessagesAsync(string jobId, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> RunSystemJobWithHttpMessagesAsync(string jobId, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> RunUserJobWithHttpMessagesAsync(string jobId, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<long?>> SendPlainNotificationDefferedWithHttpMessagesAsync(string message, long userId, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<int?>> RunBackgroundTasksForServiceInstanceIdWithHttpMessagesAsync(System.Guid serviceInstanceId, string backgroundTaskQueue = default(string), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
    }
}
