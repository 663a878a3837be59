/*
 * Coordinates loading of cloud resources. The constructor registers the folders, feeds and
 * entities services with the cloud services repository and hooks project opening, so that opening
 * a project starts a non-forced refresh. RefreshAsync refreshes the connection settings on a pool
 * thread, then calls RefreshAllAsync on the repository with the resulting settings when the
 * settings callback ran or a forced refresh has data. InitializeUi builds the UI service from a
 * factory on demand.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Orchestrator.Entities.Services;
using UiPath.Studio.Orchestrator.Feeds.Services;
using UiPath.Studio.Orchestrator.Folders.Services;

namespace UiPath.Studio.Orchestrator.Cloud.Services
{
    /// <summary>
    /// Provides access for cloud services.
    /// </summary>
    public class CloudFacade : ICloudFacade
    {
        private readonly IConnectionSettingsService _connectionSettingsService;
        private readonly ICloudServicesRepository _cloudServicesRepository;
        private readonly Func<ICloudResourcesUiService> _cloudUiServiceFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudFacade"/> class.
        /// </summary>
        public CloudFacade(
            IFoldersService foldersService,
            IOrchestratorFeedsService feedsService,
            ICloudEntitiesService entitiesService,
            IConnectionSettingsService connectionSettingsService,
            ICloudServicesRepository cloudServicesRepository,
            Func<ICloudResourcesUiService> cloudUiServiceFactory,
            IProjectService projectService)
        {
            _connectionSettingsService = connectionSettingsService;
            _cloudServicesRepository = cloudServicesRepository;
            _cloudUiServiceFactory = cloudUiServiceFactory;

            cloudServicesRepository.RegisterService(foldersService);
            cloudServicesRepository.RegisterService(feedsService);
            cloudServicesRepository.RegisterService(entitiesService);

            projectService.ProjectOpening += ProjectService_ProjectOpening;
        }

        /// <inheritdoc/>
        public void InitializeUi()
        {
            // The factory is called on every InitializeUi call, and a null result is skipped.
            var cloudUiService = _cloudUiServiceFactory();
            cloudUiService?.Initialize();
        }

        /// <inheritdoc/>
        public async Task RefreshAsync(bool forced = true, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Run on a different thread for refresh performance
            await Task.Run(
                async () =>
                {
                    try
                    {
                        var isNewServerUrl = false;

                        // The callback sets the flag only if the settings service invokes it.
                        // Returning true is passed back to that service.
                        var onlineServicesConnectionSettings = await _connectionSettingsService.RefreshAsync(() =>
                            {
                                isNewServerUrl = true;
                                return true;
                            },
                            cancellationToken);

                        // The && binds tighter than ||, so this reads isNewServerUrl || (forced &&
                        // HasData). With forced false, as on project opening, only the callback
                        // decides. When the callback ran, the refresh happens even if the settings
                        // are null or empty.
                        if (isNewServerUrl
                            || forced
                            && onlineServicesConnectionSettings?.HasData is true)
                        {
                            await _cloudServicesRepository.RefreshAllAsync(onlineServicesConnectionSettings, cancellationToken);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Every exception is traced and swallowed, including cancellation, so the
                        // returned task does not fault.
                        ex.Trace();
                    }
                });
        }

        private Task ProjectService_ProjectOpening(object sender, FileInfoArgs e)
        {
            // The refresh is not awaited, so project opening is not held up. Only faulted tasks
            // reach the trace continuation.
            RefreshAsync(false).ContinueWith(t => t.Exception?.Trace(),
                TaskContinuationOptions.OnlyOnFaulted);
            return Task.CompletedTask;
        }
    }
}
