using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Service.Api;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Entities.Models;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Orchestrator.Cloud.Services;
using UiPath.Studio.Orchestrator.Common.Services;
using UiPath.Studio.Orchestrator.Entities.Services;
using UiPath.Studio.Orchestrator.Feeds.Services;
using UiPath.Studio.Orchestrator.Folders.Models;
using UiPath.Studio.Orchestrator.Folders.Services;
using Xunit;

namespace Enterprise.Tests.P070
{
    public class CloudServicesTests
    {
        [Fact]
        public async Task A_refresh_reloads_the_registered_services_when_forced_with_a_server_or_when_the_server_changed()
        {
            var settingsService = new ConnectionSettingsService { Settings = Settings.For("https://server.test/org/tenant") };
            var projectService = new ProjectService();
            var folders = new FoldersFake();
            var feeds = new FeedsFake();
            var entities = new EntitiesFake();
            var facade = new CloudFacade(folders, feeds, entities, settingsService, new CloudServicesRepository(), () => null, projectService);

            await facade.RefreshAsync();
            Assert.Equal(new[] { 1, 1, 1 }, new[] { folders.Refreshes, feeds.Refreshes, entities.Refreshes });
            Assert.Same(settingsService.Settings, folders.LastSettings);

            await facade.RefreshAsync(forced: false);
            settingsService.Settings = Settings.For(null);
            await facade.RefreshAsync();
            Assert.Equal(1, folders.Refreshes);

            settingsService.ServerUrlChanges = true;
            await facade.RefreshAsync(forced: false);
            Assert.Equal(2, folders.Refreshes);
            Assert.Equal(2, entities.Refreshes);

            folders.Failure = new InvalidOperationException("unreachable");
            await facade.RefreshAsync();
            Assert.Equal(3, folders.Refreshes);
        }

        [Fact]
        public async Task Opening_a_project_refreshes_in_the_background_only_for_a_new_server()
        {
            var settingsService = new ConnectionSettingsService { Settings = Settings.For("https://server.test/org/tenant") };
            var projectService = new ProjectService();
            var folders = new FoldersFake();
            new CloudFacade(folders, new FeedsFake(), new EntitiesFake(), settingsService, new CloudServicesRepository(), () => null, projectService);

            await projectService.Open();
            for (var i = 0; i < 500 && settingsService.Refreshes == 0; i++)
            {
                await Task.Delay(20);
            }

            await Task.Delay(200);
            Assert.Equal(0, folders.Refreshes);

            settingsService.ServerUrlChanges = true;
            await projectService.Open();
            for (var i = 0; i < 500 && folders.Refreshes == 0; i++)
            {
                await Task.Delay(20);
            }

            Assert.Equal(1, folders.Refreshes);
        }

        [Fact]
        public async Task The_settings_update_reports_an_unchanged_server_without_refreshing()
        {
            var settingsService = new ConnectionSettingsService { Settings = Settings.For("https://server.test/org/tenant") };
            var folders = new FoldersFake();
            var repository = new CloudServicesRepository();
            repository.RegisterService(folders);
            var updater = new ConnectionSettingsUpdater(repository, settingsService, null, null);

            var (settings, isUpdated) = await updater.UpdateAsync("changed?");

            Assert.Same(settingsService.Settings, settings);
            Assert.False(isUpdated);
            Assert.Equal(0, folders.Refreshes);
        }

        [Fact]
        public async Task A_long_running_action_runs_behind_the_busy_indication_and_its_error_is_shown()
        {
            var busy = new BusyService();
            var messages = new MessageBoxService();
            var executor = new LongRunningOrchestratorActionExecutor(busy, messages);

            await executor.ExecuteAsync(() => Task.FromResult(0));
            await executor.ExecuteAsync(() => throw new InvalidOperationException("server unreachable"));
            await executor.ExecuteAsync(null);

            Assert.Equal(new[] { UiPath.Studio.Orchestrator.LocalizationResources.strings.Resources_RefreshBusyMessage, UiPath.Studio.Orchestrator.LocalizationResources.strings.Resources_RefreshBusyMessage }, busy.Messages);
            Assert.Equal(0, busy.Open);
            Assert.Equal(new[] { "server unreachable" }, messages.Errors);
        }

        [Fact]
        public async Task The_robot_counts_as_connected_only_when_it_answers_online()
        {
            var operations = new StudioOperations { Info = new RobotInfo { Offline = false } };
            var service = new CloudOperationsService(operations);

            Assert.True(await service.IsCloudConnected());
            operations.Info = new RobotInfo { Offline = true };
            Assert.False(await service.IsCloudConnected());
            operations.Failure = new TimeoutException();
            Assert.False(await service.IsCloudConnected());
        }

        private abstract class RecordingService : ICloudService
        {
            public int Refreshes;
            public IOnlineServicesConnectionSettings LastSettings;
            public Exception Failure;

            public Task RefreshAsync(IOnlineServicesConnectionSettings connectionSettings, CancellationToken cancellationToken = default)
            {
                Refreshes++;
                LastSettings = connectionSettings;
                return Failure == null ? Task.CompletedTask : throw Failure;
            }
        }

        private sealed class FoldersFake : RecordingService, IFoldersService
        {
            public event EventHandler<IFoldersContext> ContextChanged;
            public IFoldersContext Context => null;
            public Task RefreshAsync(IOnlineServicesConnectionSettings connectionSettings, long folderId, CancellationToken cancellationToken = default) => RefreshAsync(connectionSettings, cancellationToken);
            public Task<IEnumerable<UiPath.Studio.Orchestrator.Folders.Models.Dtos.RobotsFromFolderModel>> GetUsersForCurrentFolderAsync(string nameFilter = null) => throw new NotSupportedException();
            public Task<IEnumerable<UiPath.Studio.Orchestrator.Folders.Models.Dtos.MachineDto>> GetMachinesForCurrentFolderAsync(long? robotId, string nameFilter = null) => throw new NotSupportedException();
            public Task<IEnumerable<UiPath.Studio.Orchestrator.Folders.Models.Dtos.MachineSessionRuntimeDto>> GetConnectedMachinesForCurrentFolderAsync(long machineId, UiPath.Shared.TargetFramework targetFramework, long? robotId, string nameFilter = null) => throw new NotSupportedException();
        }

        private sealed class FeedsFake : RecordingService, IOrchestratorFeedsService
        {
        }

        private sealed class EntitiesFake : RecordingService, ICloudEntitiesService
        {
            public event EventHandler<IEntitiesContext> ContextChanged;
            public bool SupportsEntities => false;
            public Task<IEntitiesContext> GetContextAsync() => Task.FromResult<IEntitiesContext>(null);
            public Task RefreshAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
        }

        private sealed class ProjectService : UiPath.Studio.Contracts.FileSystem.ServiceRepository, IProjectService
        {
            public event UiPath.Shared.AsyncEventHandler<UiPath.Studio.Contracts.Desktop.ProjectEventArgs> ProjectClosing;
            public event System.EventHandler<UiPath.Studio.Contracts.Desktop.ProjectEditDeniedEventArgs> ProjectEditDenied;
            public bool CanEditProject(UiPath.Studio.Contracts.Desktop.EditProjectScopes scope = UiPath.Studio.Contracts.Desktop.EditProjectScopes.All) => true;
            public System.Threading.Tasks.Task SaveAsync(UiPath.Studio.Contracts.IProject project, object options = null) => System.Threading.Tasks.Task.CompletedTask;
            public System.Threading.Tasks.Task ReloadCurrentProject(bool force) => System.Threading.Tasks.Task.CompletedTask;
            public System.Threading.Tasks.Task RefreshBadgesAsync(System.Threading.CancellationToken cancellationToken) => System.Threading.Tasks.Task.CompletedTask;
            public System.Threading.Tasks.Task<UiPath.Studio.Contracts.IProject> CreateNewAsync(UiPath.Studio.Contracts.IProjectTemplate template) => throw new System.NotSupportedException();
            public IProjectItem GetProjectItemForDocument(IDocument document) => null;
            public string LookupProjectFile(string directory) => null;
            public event EventHandler<EventArgs> OperationExecuted;

            public IProject CurrentProject => null;
            public event EventHandler ProjectOpenSecondStageCompleted;
            public event EventHandler DependenciesChanged;
            public event UiPath.Shared.AsyncEventHandler<FileInfoArgs> ProjectOpening;
            public event UiPath.Shared.AsyncEventHandler<UiPath.Studio.Contracts.OperationFailedArgs<System.IO.Abstractions.FileInfoBase>> ProjectOpenFailed { add { } remove { } }
            public void RegisterFactory(object projectFactory) { }
            public event EventHandler<ProjectEventArgs> ProjectOpened, ProjectUpdating, ProjectUpdated, ProjectClosed;
            public Task Open() => UiPath.Shared.AsyncEventInvoker.SafeInvokeAsync(ProjectOpening, this, new FileInfoArgs(new FileInfo("project.json")));
        }

        private sealed class MessageBoxService : IMessageBoxService
        {
            public List<string> Errors { get; } = new List<string>();
            public void ShowError(string message) => Errors.Add(message);
            public IMessageBoxBuilder Error(string message) => throw new NotSupportedException();
            public IMessageBoxBuilder GetBuilder(string message, string caption) => throw new NotSupportedException();
            public bool? ShowQuestion(string message) => throw new NotSupportedException();
        }
    }
}
