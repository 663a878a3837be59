using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Service
{
    /// <summary>
    /// Imports workflow files into a folder of the open project: each picked file is copied under a free name,
    /// migrated in place, then handed to <see cref="ProcessItem"/>; <see cref="PostProcess"/> runs once after
    /// all of them. Files already inside the project are refused, and the files that fail are reported together.
    /// </summary>
    public abstract class ImportServiceBase : IImportService
    {
        private static readonly PersistenceOptions[] ImportOptions =
        {
            new PersistenceOptions { FileDescription = LocalizationResources.strings.WorkflowDocumentFactory_OpenOptions_FileDescription, Filters = new[] { ".xaml" } }
        };

        protected readonly IProjectService _projectService;
        protected readonly IProjectUIService _projectUiService;
        protected readonly IExtendedFileSystem _extendedFileSystem;
        protected readonly IMessageBoxService _messageBoxService;
        protected readonly IDialogService _dialogService;
        protected readonly IXamlMigrationServiceProxy _migrationServiceProxy;

        protected ImportServiceBase(IProjectService projectService, IProjectUIService projectUiService, IExtendedFileSystem extendedFileSystem,
            IMessageBoxService messageBoxService, IDialogService dialogService, IXamlMigrationServiceProxy migrationServiceProxy)
        {
            _projectService = projectService;
            _projectUiService = projectUiService;
            _extendedFileSystem = extendedFileSystem;
            _messageBoxService = messageBoxService;
            _dialogService = dialogService;
            _migrationServiceProxy = migrationServiceProxy;
        }

        protected abstract string OpenDialogTitle { get; }

        protected abstract string InvalidImportWarning { get; }

        protected abstract string ImportFailureTitle { get; }

        protected abstract string ImportFailureDescription { get; }

        public virtual bool CanImport(IProjectItem projectItem) => projectItem != null && _projectService.CurrentProject != null;

        public async Task Import(IProjectItem projectItem)
        {
            var destination = GetDestinationFolder(projectItem);
            if (destination == null)
            {
                return;
            }

            if (_dialogService.ShowOpenDialog(OpenDialogTitle, ImportOptions, out _, out var fileNames) != true || fileNames == null || fileNames.Length == 0)
            {
                return;
            }

            if (fileNames.Any(f => _projectService.CurrentProject.Directory.IsPathBaseOf(f)))
            {
                _messageBoxService.ShowWarning(InvalidImportWarning);
                return;
            }

            var failed = new List<string>();
            foreach (var file in fileNames)
            {
                try
                {
                    var target = GetFreePath(_extendedFileSystem.Path.Combine(destination, _extendedFileSystem.Path.GetFileName(file)));
                    _extendedFileSystem.File.Copy(file, target, false);
                    _migrationServiceProxy?.ApplyMigration(target);
                    ProcessItem(target);
                }
                catch (Exception ex)
                {
                    ex.Trace();
                    failed.Add(_extendedFileSystem.Path.GetFileName(file));
                }
            }

            if (failed.Count < fileNames.Length)
            {
                await PostProcess();
            }
            _projectUiService.Refresh(null);

            if (failed.Any())
            {
                _messageBoxService.ShowError($"{ImportFailureDescription}{Environment.NewLine}{string.Join(Environment.NewLine, failed)}", ImportFailureTitle);
            }
        }

        /// <summary>Handles one imported file (its path in the project).</summary>
        protected virtual void ProcessItem(string fileName)
        {
        }

        /// <summary>Runs once after the files are imported.</summary>
        protected virtual Task PostProcess() => Task.CompletedTask;

        private string GetDestinationFolder(IProjectItem item)
        {
            switch (item?.ProjectItemType)
            {
                case ProjectItemType.Folder:
                    return item.Location;
                case ProjectItemType.File:
                    return _extendedFileSystem.Path.GetDirectoryName(item.Location);
                default:
                    return _projectService.CurrentProject?.Directory;
            }
        }

        private string GetFreePath(string path)
        {
            var directory = _extendedFileSystem.Path.GetDirectoryName(path);
            var name = _extendedFileSystem.Path.GetFileNameWithoutExtension(path);
            var extension = _extendedFileSystem.Path.GetExtension(path);
            for (var counter = 2; _extendedFileSystem.File.Exists(path); counter++)
            {
                path = _extendedFileSystem.Path.Combine(directory, $"{name} ({counter}){extension}");
            }
            return path;
        }
    }
}
