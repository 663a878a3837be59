/*
 * Gathers package binding metadata in memory, grouped by activity type, and writes it as JSON into
 * the project's .project folder. The shell-side proxy subscribes to the project-opened and
 * dependencies-changed events. On each event it remotely calls ProjectUpdated on the project-side
 * service, passing the current project directory. Metadata must be added before an update fires to
 * appear in the file, because every save rewrites the file from the whole cache.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Activities.Api.PackageBindings;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Api;
using UiPath.Studio.Project.Client.Ipc.Services;
using Void = UiPath.Studio.Plugin.Workflow.Contracts.Services.Void;

namespace UiPath.Activities.Api.Workflow.PackageBindings
{
    public class PackageBindingsService : TwoWayProjectEndpointBase<IPackageBindingsServiceShellEndpoint>, IPackageBindingsServiceProjectEndpoint
    {
        private readonly System.IO.Abstractions.IFileSystem _fileSystem;
        /// <summary>
        /// Key is the activity type. Entries are never removed, so each save writes everything
        /// added so far, duplicates included.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentBag<PackageBindingMetadata>> _packageBindingsMetadataCache
            = new ConcurrentDictionary<string, ConcurrentBag<PackageBindingMetadata>>();

        public PackageBindingsService(System.IO.Abstractions.IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public void AddPackageBindingMetadata(PackageBindingMetadata packageBindingMetadata)
        {
            if (packageBindingMetadata == null)
                throw new ArgumentNullException(nameof(packageBindingMetadata));

            var activity = packageBindingMetadata.ActivityType;
            // The first metadata for an activity creates its bag, and later ones are appended to
            // it.
            if (!_packageBindingsMetadataCache.ContainsKey(activity))
            {
                _packageBindingsMetadataCache[activity] = new ConcurrentBag<PackageBindingMetadata>();
            }
            _packageBindingsMetadataCache[activity].Add(packageBindingMetadata);
        }

        /// <summary>
        /// The save runs synchronously, and the returned task is already complete.
        /// </summary>
        public Task<Void> ProjectUpdated(string currentProjectDirectory)
        {
            SavePackageBindingsMetadata(currentProjectDirectory);

            return Task.FromResult(new Void());
        }

        private void SavePackageBindingsMetadata(string currentProjectDirectory)
        {
            var projectConfigurationRootDirectory = _fileSystem.Path.Combine(currentProjectDirectory, ".project");
            var packageBindingsMetadataFile = _fileSystem.Path.Combine(projectConfigurationRootDirectory, "PackageBindingsMetadata.json");

            try
            {
                // An existing file is deleted before writing. When there is no file, the .project
                // directory is created first so that WriteAllText has a folder to write into.
                if (_fileSystem.File.Exists(packageBindingsMetadataFile))
                    _fileSystem.File.Delete(packageBindingsMetadataFile);
                else
                    _fileSystem.Directory.CreateDirectory(projectConfigurationRootDirectory);

                // Activity keys are sorted by the default string comparer, and each activity's
                // entries are ordered by BindingType, so the file does not follow the order in
                // which activities were added.
                var packageBindings = new SortedDictionary<string, IEnumerable<PackageBindingMetadata>>(
                    _packageBindingsMetadataCache.ToDictionary(
                        kvp => kvp.Key,
                        kvp => kvp.Value.Select(a => a).OrderBy(a => a.BindingType).AsEnumerable()));

                _fileSystem.File.WriteAllText(packageBindingsMetadataFile, JsonConvert.SerializeObject(packageBindings));
            }
            catch (Exception ex)
            {
                // Any I/O or serialization failure is only traced, so ProjectUpdated still
                // completes normally.
                ex.Trace();
            }
        }
    }

    public class PackageBindingsServiceProxy : TwoWayShellEndpointBase<IPackageBindingsServiceShellEndpoint, IPackageBindingsServiceProjectEndpoint>, IPackageBindingsServiceShellEndpoint
    {
        private readonly Studio.Contracts.Desktop.IProjectService _projectService;

        public PackageBindingsServiceProxy(
            Studio.Plugin.Workflow.Shared.Services.Interfaces.IProjectProcessController appDomainController, Studio.Contracts.Desktop.IProjectService projectService) : base(appDomainController)
        {
            _projectService = projectService;
            // Both events use one handler, so opening a project and changing its dependencies each
            // trigger a full rewrite of the metadata file.
            _projectService.ProjectOpenSecondStageCompleted += ProjectService_ProjectUpdated;
            _projectService.DependenciesChanged += ProjectService_ProjectUpdated;
        }

        private async void ProjectService_ProjectUpdated(object sender, EventArgs e)
        {
            // CurrentProject.Directory is read when the event fires, so the save targets whichever
            // project is current at that moment.
            await RemoteExecute(s => s.ProjectUpdated(_projectService.CurrentProject.Directory));
        }
    }
}
