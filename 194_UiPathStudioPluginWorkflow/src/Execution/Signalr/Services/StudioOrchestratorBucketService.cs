/*
 * Creates a temporary Orchestrator storage bucket for remote debugging and returns its numeric id.
 * CreateBucket serializes a BucketDto that carries a fresh GUID. It posts the DTO as UTF-8 JSON
 * through the HTTP client and buckets URL inherited from OrchestratorBucketService, then reads the
 * created bucket back from the response body. A non-success status, or a reply without an Id, ends
 * in an exception with a localized message.
 */
using System;
using System.IO.Abstractions;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Executor.Debugger.Client.SignalR.Models;
using UiPath.Executor.Debugger.Client.SignalR.Services;
using UiPath.OrchestratorSignalrHub.Client.AccessToken;
using UiPath.Studio.Plugin.Workflow.Shared.Debugger;

namespace UiPath.Studio.Plugin.Workflow.Execution.Signalr.Services;

internal sealed class StudioOrchestratorBucketService : OrchestratorBucketService, IStudioOrchestratorBucketService
{
    public StudioOrchestratorBucketService(IOrchestratorAccessTokenProvider accessTokenProvider, IFileSystem fileSystem)
        : base(accessTokenProvider, fileSystem)
    {
    }

    public async Task<long> CreateBucket(CancellationToken cancellationToken)
    {
        // The same GUID goes into both the name and the Identifier, so each call yields a distinct
        // name: Remote_Debugging_ followed by the GUID text.
        var identifier = Guid.NewGuid();
        var requestContent = new StringContent(
            JsonConvert.SerializeObject(new BucketDto
            {
                Name = $"Remote_Debugging_{identifier}",
                Description = "Temporary bucket used for remote debugging an Unattended Robot.",
                Password = "",
                Identifier = identifier,
                Options = default(BucketDtoOptions),
                Id = 0
            }),
            System.Text.Encoding.UTF8,
            "application/json"
        );

        var response = await _httpClient.PostAsync(GetBucketsUrl(), requestContent, cancellationToken);

        // The reason phrase of the failed response is formatted into the localized error.
        if (!response.IsSuccessStatusCode)
        {
            throw new Exception(string.Format(LocalizationResources.ExceptionMessages.RemoteDebugging_CreateBucketError, response.ReasonPhrase));
        }

        var bucketDto = JsonConvert.DeserializeObject<BucketDto>(await response.Content.ReadAsStringAsync());

        // A reply without an Id counts as a failure, because the caller relies on the returned id
        // and the request only sent 0.
        if (!bucketDto.Id.HasValue)
        {
            throw new Exception(string.Format(LocalizationResources.ExceptionMessages.RemoteDebugging_CreateBucketError, LocalizationResources.ExceptionMessages.RemoteDebugging_BadBucketId));
        }

        return bucketDto.Id.Value;
    }
}
