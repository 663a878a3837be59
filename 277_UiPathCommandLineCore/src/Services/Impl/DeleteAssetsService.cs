/*
 * Deletes the assets listed in a file, throttling the deletions with a semaphore of
 * MaxNumParallelTasks slots. If parsing fails, Run traces the parser errors and returns 1.
 * Otherwise it creates an error queue per lower-cased asset name, which the concurrent deletions
 * fill. After every task ends, the queues are reported in file order, and the result is the first
 * non-zero code recorded, or 0.
 */
using System.Collections.Concurrent;
using Microsoft.Rest;
using UiPath.CommandLine.Core.Arguments.Asset;
using UiPath.CommandLine.Core.Models;
using UiPath.CommandLine.Core.Telemetry;
using UiPath.CommandLine.Core.Telemetry.Data;
using UiPath.CommandLine.Core.Telemetry.Data.Enums;
using UiPath.CommandLine.Core.Telemetry.Data.Operation;
using UiPath.CommandLine.Core.TraceSources;
using UiPath.CommandLine.Core.Utils;
using UiPath.CommandLine.Core.Utils.Contracts;
using UiPath.Orchestrator.Web.ClientV3;
using P = UiPath.CommandLine.Core.Properties.UiPath_Extensions_CommandLine_Core;

namespace UiPath.CommandLine.Core.Services.Impl;

public class DeleteAssetsService : ServiceBase<DeleteAssetsOptions>
{
    private const int MaxNumParallelTasks = 10;

    private readonly IAssetsClient _assetsClient;
    private readonly IAssetsParser _assetsParser;
    private readonly BusinessTraceSource _businessTraceSource;
    /// <summary>
    /// The dictionary is filled before any task starts, so tasks only read it and write to the
    /// thread-safe queues.
    /// </summary>
    private Dictionary<string, ConcurrentQueue<string>>? _assetsErrors;

    public DeleteAssetsService(
        IAssetsClient assetsClient,
        IAssetsParser assetsParser,
        BusinessTraceSource businessTraceSource)
    {
        _assetsClient = assetsClient;
        _assetsParser = assetsParser;
        _businessTraceSource = businessTraceSource;
    }

    /// <summary>
    /// The folder and the asset file name are hashed before they are recorded.
    /// </summary>
    protected override ITelemetryData? GetTelemetryData(DeleteAssetsOptions options)
    {
        var operationData = new ManageAssetsOperationData("Cli." + GetType().Name, options.TelemetryOrigin)
        {
            OrchestratorFolderHash = TelemetryClient.Util.StringExtensionMethods.HashOut(options.OrganizationUnit),
            AssetAction = AssetAction.Delete,
            CsvFile = TelemetryClient.Util.StringExtensionMethods.HashOut(options.AssetsFile)
        };
        operationData.PopulateOperationData(options);
        operationData.PopulateOrchestratorData(options);

        return operationData;
    }

    protected override async Task<int> Run(DeleteAssetsOptions options)
    {
        SemaphoreSlim semaphore = new(MaxNumParallelTasks, MaxNumParallelTasks);

        if (!_assetsParser.GetAssetsFromFile(options.AssetsFile, out IList<AssetModel> assets, out IList<string> errors, false))
        {
            foreach (string error in errors)
            {
                _businessTraceSource.TraceError(error);
            }
            return 1;
        }

        // Dictionary.Add throws on a duplicate key, so two assets whose names match ignoring case
        // end the run here.
        _assetsErrors = new Dictionary<string, ConcurrentQueue<string>>(assets.Count);
        foreach (AssetModel asset in assets)
        {
            _assetsErrors.Add(asset.Name.ToLower(), new ConcurrentQueue<string>());
        }
        // CompareExchange writes only while this is still 0, so the first failure code sticks.
        int failed = 0;
        await Task.WhenAll(assets.Select(asset =>
        {
            try
            {
                semaphore.Wait();

                return Task.Run(async () =>
                {
                    try
                    {
                        await semaphore.WaitAsync();
                        int deleteAssetCode = await DeleteAsset(asset.Name);
                        if (deleteAssetCode != 0)
                        {
                            Interlocked.CompareExchange(ref failed, deleteAssetCode, 0);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the lookup or the delete is recorded against its
                        // asset and counts as failure 1.
                        _assetsErrors[asset.Name.ToLower()].Enqueue(string.Format(P.ErrorOccurred, ex.Message.WrapPii()));
                        Interlocked.CompareExchange(ref failed, 1, 0);
                    }
                    finally
                    {
                        semaphore.Release();
                    }
                });
            }
            finally
            {
                semaphore.Release();
            }
        }).ToArray());

        // Assets are reported in file order, not completion order. An asset is reported as deleted
        // only when its queue is empty.
        foreach (AssetModel asset in assets)
        {
            var key = asset.Name.ToLower();
            ConcurrentQueue<string> errorMessages = _assetsErrors[key];

            if (errorMessages.Count > 0)
            {
                _businessTraceSource.TraceError($"Delete of {asset.Name.WrapPii()} had errors.");

                while (!errorMessages.IsEmpty)
                {
                    if (errorMessages.TryDequeue(out string? errorMessage))
                    {
                        _businessTraceSource.TraceError($"\t{errorMessage}");
                    }
                }
            }
            else
            {
                _businessTraceSource.TraceInformation($"Asset {asset.Name.WrapPii()} was successfully deleted.");
            }
        }

        return failed;
    }

    /// <summary>
    /// Returns 1 and queues a "wasn't found" message when no asset with an id comes back, and
    /// returns 0 after the delete.
    /// </summary>
    private async Task<int> DeleteAsset(string assetName)
    {
        _businessTraceSource.TraceInformation($"Delete asset {assetName.WrapPii()}.");
        // Doubles single quotes for the OData string literal: a name a'b becomes the filter Name
        // eq 'a''b'.
        var escapedName = assetName.Replace("'", "''");
        HttpOperationResponse<ODataValueOfIEnumerableOfAssetDto> result;
        try
        {
            result = await _assetsClient.GetFilteredAsync(filter: $"Name eq '{escapedName}'");
        }
        catch (HttpOperationException)
        {
            result = await _assetsClient.GetAsync(filter: $"Name eq '{escapedName}'");
        }
        var assetDefinition = AssetsServicesUtil.GetDesiredAsset(assetName, result.Body.Value);
        if (assetDefinition?.Id == null)
        {
            _assetsErrors![assetName.ToLower()].Enqueue($"Asset {assetName} wasn't found.");
            return 1;
        }

        await _assetsClient.DeleteAsync(assetDefinition.Id.Value);
        return 0;
    }
}
