/*
 * Makes sure the analytics tables exist for the process, queue, process-group and queue-group
 * sources, then rebuilds the elasticubes that were affected. A run goes ahead only when the module
 * setting is on and the active host license lists the required feature code. The four watchers go
 * to the table service, which returns the cubes to act on. Those cubes are split by server:
 * servers are handled at the same time, while cubes on one server are handled one after another.
 * Each build starts only after the waits for the cube's own build and for the server's build slots
 * succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Uow;
using Quartz;
using UiPath.Orchestrator.Analytics.Core.Interfaces;
using UiPath.Orchestrator.Analytics.Core.Model;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Responses;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.BackgroundJobs.System;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Model.License;
using UiPath.Orchestrator.Core.Services.Licenses;

namespace UiPath.Orchestrator.Analytics.Core.BackgroundJobs
{
    /// <summary>
    /// Quartz does not run this job at the same time as itself, so two runs never trigger builds
    /// side by side.
    /// </summary>
    [DisallowConcurrentExecution]
    public class AnalyticsTableCreationJob : BaseSystemJob, ITransientDependency
    {
        /// <summary>
        /// These defaults apply when the settings are absent: 4 parallel builds per server, 5 wait
        /// retries, and 60 seconds between retries.
        /// </summary>
        private const int ParallelBuildCount = 4;
        private const int RetryCount = 5;
        private const int RetryPeriodSeconds = 60;

        /// <summary>
        /// The dependencies are lazy, so the watchers and Sisense services are created only on
        /// first .Value access. That happens only after the module and license checks pass.
        /// </summary>
        private readonly Lazy<IAnalyticsTableService> _analyticsTableService;
        private readonly Lazy<AnalyticsProcessWatcher> _processWatcher;
        private readonly Lazy<AnalyticsQueueWatcher> _queueWatcher;
        private readonly Lazy<AnalyticsProcessGroupWatcher> _processGroupWatcher;
        private readonly Lazy<AnalyticsQueueGroupWatcher> _queueGroupWatcher;
        private readonly Lazy<ISiSenseClient> _sisenseClient;
        private readonly Lazy<ISiSenseManager> _sisenseManager;
        private readonly IHostLicenseManager _hostLicenseManager;
        /// <summary>
        /// All four values are read once in the constructor and stay fixed for the life of the
        /// instance.
        /// </summary>
        private readonly bool _analyticsModuleEnabled;
        private readonly int _parallelBuildLimit;
        private readonly int _buildWaitRetryCount;
        private readonly TimeSpan _buildWaitRetryPeriod;

        public AnalyticsTableCreationJob(
            Lazy<IAnalyticsTableService> analyticsTableService,
            Lazy<AnalyticsProcessWatcher> processWatcher,
            Lazy<AnalyticsQueueWatcher> queueWatcher,
            Lazy<AnalyticsProcessGroupWatcher> processGroupWatcher,
            Lazy<AnalyticsQueueGroupWatcher> queueGroupWatcher,
            Lazy<ISiSenseClient> sisenseClient,
            Lazy<ISiSenseManager> sisenseManager,
            IHostLicenseManager hostLicenseManager,
            ISettingsProvider settingsProvider)
        {
            _analyticsTableService = analyticsTableService;
            _processWatcher = processWatcher;
            _queueWatcher = queueWatcher;
            _processGroupWatcher = processGroupWatcher;
            _queueGroupWatcher = queueGroupWatcher;
            _sisenseClient = sisenseClient;
            _sisenseManager = sisenseManager;
            _hostLicenseManager = hostLicenseManager;
            _analyticsModuleEnabled = settingsProvider.GetBool("Insights.ModuleEnabled", false);
            _parallelBuildLimit = settingsProvider.GetInt("Insights.ParallelBuildCount", ParallelBuildCount);
            _buildWaitRetryCount = settingsProvider.GetInt("Insights.TableCreationRetryCount", RetryCount);
            // The setting is in seconds. For example, a value of 30 becomes a 30-second TimeSpan,
            // which is passed unchanged to every wait call.
            _buildWaitRetryPeriod = TimeSpan.FromSeconds(settingsProvider.GetInt("Insights.TableCreationRetryPeriod", RetryPeriodSeconds));
        }

        [UnitOfWork]
        public virtual async Task<LicenseModel> GetLicenseModelAsync()
        {
            return await _hostLicenseManager.GetActiveHostLicenseAsync();
        }

        protected override async Task ExecuteInternalAsync()
        {
            if (_analyticsModuleEnabled)
            {
                var licenseModel = await GetLicenseModelAsync();

                // If there is no license, or its feature list lacks this code, the job does
                // nothing at all.
                if (licenseModel != null && licenseModel.HostLicensedFeatures.Contains("ANL"))
                {
                    var tableSources = new List<IAnalyticsTableSource>
                    {
                        _processWatcher.Value,
                        _queueWatcher.Value,
                        _processGroupWatcher.Value,
                        _queueGroupWatcher.Value
                    };
                    var elasticubesForUpdate = await _analyticsTableService.Value.MonitorTableSourceAndCreateMissingTablesAsync(tableSources);

                    if (elasticubesForUpdate.Count == 0)
                    {
                        // no elasticube for update, no need to do any further checking
                        return;
                    }

                    // Example: cubes A on s1, A again on s1, B on s1 and C on s2 give two chains.
                    // The s1 chain builds A and then B, the s2 chain builds C, and the two run at
                    // the same time. WaitAll blocks this thread until every chain ends. If any
                    // chain throws, the error comes out as an AggregateException once all chains
                    // have finished.
                    Task.WaitAll(
                            elasticubesForUpdate
                                .GroupBy(cube => cube.Server) // group by server
                                .Select(group => CheckAndBuildElasticubes(group.DistinctBy(cube => cube.Title).ToList())) // for each group, try to build each cube, wait between cubes to avoid parallel builds
                                .ToArray());
                }
            }
        }

        /// <summary>
        /// Awaits each cube in turn, so on one server this job never has two of its own build
        /// requests in flight at once.
        /// </summary>
        private async Task CheckAndBuildElasticubes(List<GetElasticubesResponse> elasticubes)
        {
            foreach (var elasticube in elasticubes)
            {
                await CheckAndBuildElasticube(elasticube);
            }
        }

        private async Task CheckAndBuildElasticube(GetElasticubesResponse elasticube)
        {
            // First waits for any build already running on this cube. Only if that wait succeeds
            // is the server checked for a free build slot against the parallel limit.
            var waitResult = await _sisenseManager.Value.WaitForBuildToComplete(elasticube.Server, elasticube.Title, _buildWaitRetryCount, _buildWaitRetryPeriod);
            if (waitResult)
            {
                waitResult = await _sisenseManager.Value.WaitForBuildFreeSpace(elasticube.Server, _parallelBuildLimit, _buildWaitRetryCount, _buildWaitRetryPeriod);
            }

            // A false from either wait skips this cube for the current run. The cubes that come
            // after it in the list are still processed.
            if (!waitResult)
            {
                Logger.Info($"Elasticube {elasticube.Title} is currently building, adding tables will be attempted again later.");
                return;
            }

            // The build is started by the cube's Oid, not by its title.
            await _sisenseClient.Value.BuildElasticubeAsync(elasticube.Oid);
        }
    }
}
