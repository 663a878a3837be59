/*
 * Creates a temporary remote-debugging bucket on the backend and returns the id the backend
 * assigned. The class reuses the base service's _httpClient and GetBucketsUrl, and its constructor
 * only hands the access token provider to the base. CreateBucket builds a BucketDto around a new
 * GUID, posts it as UTF-8 JSON, and throws when the status is not a success or the returned bucket
 * carries no id.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Executor.Debugger.Client.Services;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Executor.Debugger.Client.SignalR.Services;

namespace UiPath.Studio.Plugin.Workflow.Execution.Signalr
{
    internal class StudioOrchestratorBucketService : OrchestratorBucketService
    {
        public StudioOrchestratorBucketService(IAccessTokenProvider accessTokenProvider) : base(accessTokenProvider)
        {
        }

        /// <summary> remote debugging scenario: On the back end you will have to create a bucket. If you will not specify BucketId for Studio process attach,
        /// the back end will try to find such a Bucket and will fail. </summary>
        public async Task<long> CreateBucket(CancellationToken cancellationToken)
        {
            // The same GUID goes into both Name and Identifier, so each call yields a distinct
            // bucket name.
            var identifier = Guid.NewGuid();

            var bucketDto = new BucketDto
            {
                Name = $"Remote_Debugging_{identifier}",
                Description = "Temporary bucket used for remote debugging an Unattended Robot.",
                Password = string.Empty,
                Identifier = identifier,
                Options = BucketDtoOptions._0,
                Id = 0
            };

            var content = new StringContent(JsonConvert.SerializeObject(bucketDto), System.Text.Encoding.UTF8, "application/json");
            var orchestratorResultCreate = await _httpClient.PostAsync(GetBucketsUrl(), content, cancellationToken);

            if (!orchestratorResultCreate.IsSuccessStatusCode)
            {
                // The response's reason phrase is formatted into the localized error message.
                throw new Exception(string.Format(UiPath.Studio.Plugin.Workflow.LocalizationResources.ExceptionMessages.RemoteDebugging_CreateBucketError, orchestratorResultCreate.ReasonPhrase));
            }

            var createdBucket = JsonConvert.DeserializeObject<BucketDto>(await orchestratorResultCreate.Content.ReadAsStringAsync());
            // Id is nullable, so a response body without an id is rejected here instead of
            // returning a default value.
            if (!createdBucket.Id.HasValue)
            {
                throw new Exception(string.Format(UiPath.Studio.Plugin.Workflow.LocalizationResources.ExceptionMessages.RemoteDebugging_CreateBucketError, UiPath.Studio.Plugin.Workflow.LocalizationResources.ExceptionMessages.RemoteDebugging_BadBucketId));
            }

            return createdBucket.Id.Value;
        }
    }
}
