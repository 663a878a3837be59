/*
 * Calls bucket and task endpoints through the UiPathWebApi base, each time carrying this
 * instance's own RequestSettings (authentication, timeout and headers). Every public method wraps
 * a Buckets or GenericTasks call in InternalExecuteAsync. That helper puts these settings into
 * HttpRequestContextHandler's ambient slot, awaits the call, and then restores the previous value.
 * As a result, several clients with different credentials can share one process. The HttpClient,
 * whether supplied or created, is passed with disposeHttpClient false, so the base class does not
 * dispose it.
 */
using Microsoft.Rest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentUnderstanding.Persistence;

namespace UiPath.DocumentUnderstanding.Persistence
{
    internal class OrchestratorClient : UiPathWebApi, IOrchestratorClient
    {
        public RequestSettings RequestSettings { get;}
        
        internal const string EncodedFolderPathHeader = "X-UIPATH-FolderPath-Encoded";

        /// <summary>
        /// BaseUri is assigned after the base constructor because the base Initialize sets a
        /// default localhost URI, and this assignment overrides it.
        /// </summary>
        public OrchestratorClient(Uri baseUri,
            IRequestAuthentication authentication,
            TimeSpan requestTimeout,
            IDictionary<string,string> headers,
            HttpClient httpClient=null)
            : base(httpClient ?? HttpClientFactory.Create(), false)
        {
            BaseUri = baseUri;
            RequestSettings = new RequestSettings(authentication, requestTimeout, headers);
        }

        public async Task<long?> GetBucketIdByNameAsync(string name, CancellationToken cancellationToken = default)
        {
            // Single quotes are doubled to escape them inside the OData string literal. For
            // example, the name a'b becomes the filter Name eq 'a''b'.
            var response = await InternalExecuteAsync(() => Buckets.GetAsync(null, filter: $"Name eq '{name.Replace("'","''")}'", cancellationToken: cancellationToken));
            // DefaultIfEmpty substitutes a new BucketDto when no bucket matches, so a missing
            // bucket yields that object's Id rather than an exception. When several buckets match,
            // only the first is used.
            var bucketDto = response.Value.DefaultIfEmpty(new BucketDto()).FirstOrDefault();
            return bucketDto?.Id;
        }

        public async Task<IBlobFileAccess> GetWriteUriByKeyAsync(long bucketId, string path,
            int? expiryInMinutes = default, CancellationToken cancellationToken = default)
        {
                var dto = await InternalExecuteAsync(() =>Buckets.GetWriteUriByKeyAsync(bucketId, path, cancellationToken: cancellationToken));
                return dto;
        }

        public async Task<IBlobFileAccess> GetReadUriByKeyAsync(long bucketId, string path,
            int? expiryInMinutes = default, CancellationToken cancellationToken = default)
        {
            var dto = await InternalExecuteAsync(() =>Buckets.GetReadUriByKeyAsync(bucketId, path, cancellationToken: cancellationToken));
            return dto;
        }

        /// <summary>
        /// The task is returned without awaiting it here. The ambient settings are still set before
        /// the request starts, because InternalExecuteAsync sets them synchronously before invoking
        /// the call.
        /// </summary>
        public  Task<TaskDataDto> CreateTaskAsync(TaskCreateRequest taskCreateRequest, CancellationToken cancellationToken = default)
        {
            var result = InternalExecuteAsync(() =>GenericTasks.CreateTaskAsync(taskCreateRequest, cancellationToken: cancellationToken));
            return result;
        }

        public Task<TaskDataDto> GetTaskDataByIdAsync(long taskId, CancellationToken cancellationToken = default)
        {
            var result = InternalExecuteAsync(() => GenericTasks.GetTaskDataByIdAsync(taskId, cancellationToken: cancellationToken));
            return result;
        }

        public  Task DeleteFileByKeyAsync(long bucketId, string path, CancellationToken cancellationToken = default)
        {
            return InternalExecuteAsync(() =>Buckets.DeleteFileByKeyAsync(bucketId, path, cancellationToken: cancellationToken));
        }

        /// <summary>
        /// The settings are set before func is invoked because func starts the HTTP request
        /// immediately and the handler reads the slot during the send. The finally block restores
        /// the previous value even when the call throws.
        /// </summary>
        private async Task<T> InternalExecuteAsync<T>(Func<Task<T>> func)
        {
            RequestSettings previousValue = HttpRequestContextHandler.RequestSettings;

            try
            {
                HttpRequestContextHandler.RequestSettings = RequestSettings;
                return await func();
            }
            finally
            {
                HttpRequestContextHandler.RequestSettings = previousValue;
            }
        }

        /// <summary>
        /// This overload is for calls with no result and follows the same save, set, await and
        /// restore order.
        /// </summary>
        private async Task InternalExecuteAsync(Func<Task> func)
        {
            RequestSettings previousValue = HttpRequestContextHandler.RequestSettings;

            try
            {
                HttpRequestContextHandler.RequestSettings = RequestSettings;
                await func();
            }
            finally
            {
                HttpRequestContextHandler.RequestSettings = previousValue;
            }
        }
    }
}
