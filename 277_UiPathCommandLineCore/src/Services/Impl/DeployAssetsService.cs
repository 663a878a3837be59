/*
 * Deploys assets listed in a file to Orchestrator. Each parsed asset is looked up by name, updated
 * in place when found, and created when the lookup yields no usable match. Run parses the file and
 * makes one error queue per lowercased asset name. It then processes all assets concurrently with
 * at most ten in flight, collecting failures into those queues instead of stopping. After every
 * task completes it reports each asset's errors or success in file order and returns 1 if parsing
 * or any asset failed, else 0.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelemetryClient.Util;
using UiPath.CommandLine.Core.Arguments.Asset;
using UiPath.CommandLine.Core.Models;
using UiPath.CommandLine.Core.Properties;
using UiPath.CommandLine.Core.Telemetry;
using UiPath.CommandLine.Core.Telemetry.Data;
using UiPath.CommandLine.Core.Telemetry.Data.Enums;
using UiPath.CommandLine.Core.Telemetry.Data.Operation;
using UiPath.CommandLine.Core.TraceSources;
using UiPath.CommandLine.Core.Utils;
using UiPath.CommandLine.Core.Utils.Contracts;
using UiPath.Orchestrator.Web.ClientV3;

namespace UiPath.CommandLine.Core.Services.Impl
{
    public class DeployAssetsService : ServiceBase<DeployAssetsOptions>
    {
        #region Constructor

        /// <summary>
        /// Size of the semaphore in Run, and so the most assets updated or created at once.
        /// </summary>
        private const int MaxNumParallelTasks = 10;
        /// <summary>
        /// Rebuilt by each Run and keyed by lowercased asset name. It is filled before any task
        /// starts and only read afterwards, so the plain Dictionary is shared without locking,
        /// while each per-asset ConcurrentQueue takes enqueues from parallel tasks.
        /// </summary>
        private Dictionary<string, ConcurrentQueue<string>> _assetsErrors;
        private readonly IAssetsClient _assetsClient;
        private readonly IAssetsParser _assetsParser;
        private readonly BusinessTraceSource _businessTraceSource;

        public DeployAssetsService(
            IAssetsClient assetsClient,
            IAssetsParser assetsParser,
            BusinessTraceSource businessTraceSource)
        {
            _assetsClient = assetsClient;
            _assetsParser = assetsParser;
            _businessTraceSource = businessTraceSource;
        }

        #endregion

        #region Implements ServiceBase<TOptions>

        protected override ITelemetryData GetTelemetryData(DeployAssetsOptions options)
        {
            // The folder and the assets file path pass through HashOut before going into
            // telemetry, alongside the fixed Deploy action.
            ManageAssetsOperationData data = new ManageAssetsOperationData($"Cli.{GetType().Name}", options.TelemetryOrigin)
            {
                OrchestratorFolderHash = options.OrganizationUnit.HashOut(),
                AssetAction = AssetAction.Deploy,
                CsvFile = options.AssetsFile.HashOut()
            };
            data.PopulateOperationData(options);
            data.PopulateOrchestratorData(options);
            return data;
        }

        protected override async Task<int> Run(DeployAssetsOptions options)
        {
            var failed = 0;
            var semaphore = new SemaphoreSlim(MaxNumParallelTasks, MaxNumParallelTasks);

            // requiresAllColumns: true makes parsing demand every column. Any parse failure traces
            // each error and ends with exit code 1 before anything is sent to Orchestrator.
            if (!_assetsParser.GetAssetsFromFile(options.AssetsFile, out IList<AssetModel> assets, out IList<string> errors, requiresAllColumns: true))
            {
                foreach (var error in errors)
                {
                    _businessTraceSource.TraceError(error);
                }
                return 1;
            }

            _assetsErrors = new Dictionary<string, ConcurrentQueue<string>>(assets.Count);
            foreach (var thisAsset in assets)
            {
                _assetsErrors.Add(thisAsset.Name.ToLower(), new ConcurrentQueue<string>());
            }

            await Task.WhenAll(
                assets.Select(asset =>
                {
                    try
                    {
                        // This synchronous Wait runs while Task.WhenAll enumerates the Select, so
                        // creating further tasks stalls whenever all ten slots are held. The outer
                        // finally hands this slot back as soon as Task.Run has returned the task.
                        semaphore.Wait();

                        return Task.Run(async () =>
                        {
                            try
                            {
                                // The slot taken here is kept for the whole update-or-create
                                // sequence and returned by the inner finally, which limits
                                // concurrent calls to ten.
                                await semaphore.WaitAsync();
                                var updateResult = 0;

                                try
                                {
                                    // If the update throws, updateResult stays 0, so the error is
                                    // recorded and no create is attempted.
                                    updateResult = await UpdateAsset(asset);
                                }
                                catch (Exception ex)
                                {
                                    _assetsErrors[asset.Name.ToLower()].Enqueue(string.Format(UiPath_Extensions_CommandLine_Core.UpdatingAssetError, ex.Message.WrapPii()));
                                    // CompareExchange only moves failed from 0 to 1, so concurrent
                                    // failures leave it at 1 and Run returns 0 or 1.
                                    Interlocked.CompareExchange(ref failed, 1, 0);
                                }

                                // A result of 1 means UpdateAsset found no existing asset with an
                                // Id, so the asset is created instead.
                                if (updateResult == 1)
                                {
                                    try
                                    {
                                        var resultedAsset = await AddAsset(asset, _assetsClient);

                                        if (resultedAsset.Id == null)
                                        {
                                            _assetsErrors[asset.Name.ToLower()].Enqueue($"Error on creating asset {asset.Name.WrapPii()}.");
                                            Interlocked.CompareExchange(ref failed, 1, 0);
                                            return;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        _assetsErrors[asset.Name.ToLower()].Enqueue($"Error on creating asset: {ex.Message.WrapPii()}");
                                        Interlocked.CompareExchange(ref failed, 1, 0);
                                        return;
                                    }
                                }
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
                }));

            // Reporting waits until every task is done and follows file order, so each asset's
            // messages stay grouped no matter which task finished first.
            foreach (var asset in assets)
            {
                string assetKey = asset.Name.ToLower();
                var assetErrorsQueue = _assetsErrors[assetKey];
                if (assetErrorsQueue.Count > 0)
                {
                    _businessTraceSource.TraceError($"Deploy of {asset.Name.WrapPii()} had errors.");
                    while (!assetErrorsQueue.IsEmpty)
                    {
                        if (assetErrorsQueue.TryDequeue(out string error))
                            _businessTraceSource.TraceError($"\t{error}");
                    }
                }
                else
                {
                    _businessTraceSource.TraceInformation($"Asset {asset.Name.WrapPii()} was successfully deployed.");
                }
            }

            // Returns 0 when every asset deployed and 1 if any update or create failed.
            return failed;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Add the asset
        /// </summary>
        /// <param name="assetModel">AssetModel.</param>
        /// <param name="assetsClient">AssetsClient.</param>
        /// <returns>Asset's Dto.</returns>
        public async Task<AssetDto> AddAsset(AssetModel assetModel, IAssetsClient assetsClient)
        {
            // Builds a new DTO from the model and posts it through the client passed in rather
            // than the service field. A null response raises InvalidOperationException, which Run
            // records as a create error.
            var asset = new AssetDto
            {
                Name = assetModel.Name
            };

            // Update Asset Dto
            AssetsServicesUtil.UpdateDtoFromModel(assetModel, asset);

            var newAsset = await assetsClient.PostAsync(asset);

            if (newAsset == null)
            {
                throw new InvalidOperationException(string.Format(UiPath_Extensions_CommandLine_Core.UnknownErrorWhileAddingAssetError, assetModel.Name));
            }

            return newAsset.Body;
        }

        private async Task<int> UpdateAsset(AssetModel assetModel)
        {
            _businessTraceSource.TraceInformation($"Deploy asset {assetModel.Name.WrapPii()}");

            AssetDto asset = null;
            Microsoft.Rest.HttpOperationResponse<ODataValueOfIEnumerableOfAssetDto> resultedChanges;
            // Quotes in the name are doubled before entering the OData literal, so a'b becomes
            // Name eq 'a''b'.
            var nameFilter = $"Name eq '{EscapeODataString(assetModel.Name)}'";

            try
            {
                // If the filtered endpoint fails with an HttpOperationException, the same filter
                // is retried through GetAsync. An exception from that second call propagates to
                // Run.
                resultedChanges = await _assetsClient.GetFilteredAsync(filter: nameFilter);
            }
            catch (Microsoft.Rest.HttpOperationException)
            {
                resultedChanges = await _assetsClient.GetAsync(filter: nameFilter);
            }

            // An empty result tells Run to create the asset.
            if (resultedChanges.Body.Value.Count == 0)
            {
                return 1;
            }

            // AssetsServicesUtil picks the match from the returned list. A missing match, or one
            // without an Id, also leads to creation rather than an update.
            asset = AssetsServicesUtil.GetDesiredAsset(assetModel.Name, resultedChanges.Body.Value);

            if (asset == null || asset.Id == null)
            {
                return 1;
            }

            // Update Asset
            AssetsServicesUtil.UpdateDtoFromModel(assetModel, asset);

            // The found DTO, overwritten with the model's values, replaces the existing asset
            // under its Id. Returning 0 tells Run nothing else is needed.
            await _assetsClient.PutAsync(asset.Id.Value, asset);

            return 0;
        }

        private static string EscapeODataString(string value)
        {
            // Doubling single quotes is how OData escapes them inside string literals; a null name
            // yields null.
            return value?.Replace("'", "''");
        }
        #endregion
    }
}
