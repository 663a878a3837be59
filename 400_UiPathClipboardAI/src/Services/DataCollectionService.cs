/*
 * Sends a data-collection payload to an Orchestrator system bucket when the app runs integrated,
 * or as an HTTP POST when it runs standalone. SendDataCollectionAsync checks the telemetry setting
 * and the request, then picks the route from the operation mode. Both routes scale down the
 * payload's images and serialize it to JSON with base64 content. Both log failures instead of
 * throwing them to the caller. The bucket client is created lazily on the first integrated send
 * and reused afterwards, guarded by a one-slot semaphore.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Extensions;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Orchestrator;

namespace UiPath.ClipboardAI.Services
{
    internal class DataCollectionService : IDataCollectionService, IDisposable
    {
        private const string BucketName = "clipboardai";

        private readonly IHttpClient _httpClient;
        private readonly IConfigService _configService;
        private readonly IOrchestratorSystemBucketsServiceFactory _orchestratorSystemBucketsServiceFactory;
        private readonly IDiagnosticsService _diagnosticsService;
        private readonly IOperationModeService _operationModeService;
        private readonly ITaggedLogger _logger;
        /// <summary>
        /// One slot, so only one caller at a time can run the bucket-service creation.
        /// </summary>
        private readonly SemaphoreSlim _serviceCreationSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Null until the first integrated send; set once under the semaphore.
        /// </summary>
        private IOrchestratorSystemBucketsService _orchestratorSystemBucketsService;

        public DataCollectionService(
            ISemaHttpClientBuilder clientBuilder,
            IConfigService configService,
            IOrchestratorSystemBucketsServiceFactory orchestratorSystemBucketsServiceFactory,
            IDiagnosticsService diagnosticsService,
            IOperationModeService operationModeService,
            ITaggedLoggerFactory loggerFactory)
        {
            _httpClient = clientBuilder.Create();
            _configService = configService;
            _orchestratorSystemBucketsServiceFactory = orchestratorSystemBucketsServiceFactory;
            _diagnosticsService = diagnosticsService;
            _operationModeService = operationModeService;
            _logger = loggerFactory.Create<IDataCollectionService>();
        }

        public async Task SendDataCollectionAsync(DataCollectionRequest request, CancellationToken token)
        {
            // Checked before validation, so with telemetry disabled even a null or incomplete
            // request returns without error.
            if (_configService.Get().Settings.DisableTelemetry)
            {
                return;
            }

            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (string.IsNullOrWhiteSpace(request.Data.TelemetryEvent?.Name))
            {
                throw new InvalidOperationException($"{nameof(request.Data.TelemetryEvent)}.{nameof(request.Data.TelemetryEvent.Name)} is required");
            }

            // Only the integrated route receives the caller's token.
            if (_operationModeService.IsIntegrated)
            {
                await SendIntegratedAsync(request, token);
            }
            else
            {
                await SendStandaloneAsync(request.Data);
            }
        }

        public void Dispose()
        {
            _serviceCreationSemaphore?.Dispose();
        }

        private async Task SendIntegratedAsync(DataCollectionRequest request, CancellationToken token)
        {
            try
            {
                // The request goes to diagnostics before any serialization or upload step that
                // could fail.
                _diagnosticsService.SaveDataCollectionRequest(request);

                var dataCollection = request.Data.GetDataCollectionWithScaledDownImages().ToJson(base64: true);
                var ms = new MemoryStream(Encoding.UTF8.GetBytes(dataCollection));
                
                await EnsureOrchestratorSystemBucketsServiceAsync(token);
                
                // Stops before naming and uploading the file if cancellation arrived while the
                // service was being created.
                token.ThrowIfCancellationRequested();

                var fileName = GetOrchestratorSystemBucketFileName(request.Type, request.OperationId, request.DestinationId);
                await _orchestratorSystemBucketsService.UploadFileAsync(BucketName, fileName, ms, token);
            }
            catch (OperationCanceledException)
            {
                // ignore
            }
            catch (Exception e)
            {
                // Other failures are logged, not rethrown, so a failed upload does not fail the
                // calling operation.
                _logger.Exception(e);
            }
        }

        private async Task SendStandaloneAsync(DataCollection data)
        {
            try
            {
                var json = data.GetDataCollectionWithScaledDownImages().ToJson(base64: true);
                // Uses CancellationToken.None, so the caller's token does not cut the standalone
                // post short; this route does not receive that token.
                await _httpClient.PostJsonAsync(json, "dataCollection", CancellationToken.None);
            }
            catch (Exception e)
            {
                _logger.Exception(e);
            }
        }

        private async Task EnsureOrchestratorSystemBucketsServiceAsync(CancellationToken token)
        {
            // Fast path that skips the semaphore once the service exists.
            if (_orchestratorSystemBucketsService != null)
            {
                return;
            }

            // If the token is cancelled while waiting, WaitAsync throws before the try, so the
            // finally does not release a slot that was never taken.
            await _serviceCreationSemaphore.WaitAsync(token);

            try
            {
                token.ThrowIfCancellationRequested();

                // Checked again under the semaphore: a caller that waited behind the one creating
                // the service finds it set and returns without creating a second one.
                if (_orchestratorSystemBucketsService != null)
                {
                    return;
                }
                
                _orchestratorSystemBucketsService = await _orchestratorSystemBucketsServiceFactory.CreateAsync();
            }
            finally
            {
                _serviceCreationSemaphore.Release();
            }
        }
        
        private static string GetOrchestratorSystemBucketFileName(DataCollectionType type, string operationId, string destinationId)
        {
            // E.g. operationId "op1", destinationId "d2" and a type T other than Unknown give
            // "op1/d2/T.json"; Unknown drops the destination segment and gives "op1/Unknown.json".
            return type == DataCollectionType.Unknown
                ? $"{operationId}/{type}.json" 
                : $"{operationId}/{destinationId}/{type}.json";
        }
    }
}
