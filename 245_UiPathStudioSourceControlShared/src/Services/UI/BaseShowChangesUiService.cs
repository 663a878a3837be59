using System;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Models;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    /// <summary>
    /// Compares two revisions of a file: a repository revision is exported by the provider's export
    /// service into a temporary file, the local one is the file itself; the studio's compare window
    /// shows the older on the left.
    /// </summary>
    public class BaseShowChangesUiService<TSourceControl> : IShowChangesUiService where TSourceControl : ISourceControlProvider
    {
        private readonly TSourceControl _sourceControl;
        private readonly IControlDescriptionFactory _controlDescriptionFactory;
        private readonly IFileSystem _fileSystem;
        private readonly IFileCompareService _fileCompareService;

        public BaseShowChangesUiService(TSourceControl sourceControl,
            ICommandFactory commandFactory,
            IControlDescriptionFactory controlDescriptionFactory,
            IFileSystem fileSystem,
            IFileCompareService fileCompareService)
        {
            _sourceControl = sourceControl;
            _controlDescriptionFactory = controlDescriptionFactory;
            _fileSystem = fileSystem;
            _fileCompareService = fileCompareService;
            ShowChangesCommand = commandFactory.CreateTaskCommand<string>(ShowChangesWithLatest, ShowChangesCanExecute);
        }

        public TaskCommand<string> ShowChangesCommand { get; }

        public ActionControlDescription CreateShowChangesControl(string path)
            => _controlDescriptionFactory.CreateCommandDescription(Resources.ShowChangesLauncherLabel, ShowChangesCommand, path, "ShowChangesIcon");

        /// <summary>The local file against the repository's version of its original path.</summary>
        public Task ShowChanges(IChange change)
            => ShowChanges(new RevisionInfo(change.LocalItemPath, Revision.Local) { Description = Resources.DiffSelected },
                           new RevisionInfo(change.ResolveOriginalPath(), Revision.Head) { Description = Resources.DiffLatest });

        public async Task ShowChanges(IRevisionInfo newer, IRevisionInfo older)
        {
            var left = await GetFile(older);
            var right = await GetFile(newer);
            await _fileCompareService.CompareAsync(left, right, older.Description, newer.Description);
        }

        private Task ShowChangesWithLatest(string path)
            => ShowChanges(new RevisionInfo(path, Revision.Local) { Description = Resources.DiffSelected },
                           new RevisionInfo(path, Revision.Head) { Description = Resources.DiffLatest });

        private bool ShowChangesCanExecute(string path)
        {
            try
            {
                return !string.IsNullOrEmpty(path) && _sourceControl.IsInitialized() && _sourceControl.ContainsItem(path);
            }
            catch (Exception e)
            {
                e.Trace();
            }

            return false;
        }

        /// <exception cref="InvalidOperationException">The provider can't export the revision.</exception>
        private async Task<string> GetFile(IRevisionInfo info)
        {
            if (ReferenceEquals(info.Revision, Revision.Local))
            {
                return info.Path;
            }

            var exportService = _sourceControl.GetService<IExportItemService>()
                ?? throw new InvalidOperationException($"{_sourceControl.DisplayName} can't export earlier versions.");
            var folder = _fileSystem.Path.Combine(_fileSystem.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            _fileSystem.Directory.CreateDirectory(folder);
            var exportPath = _fileSystem.Path.Combine(folder, _fileSystem.Path.GetFileName(info.Path));
            if (!await exportService.Export(info.Path, exportPath, info.Revision))
            {
                throw new InvalidOperationException($"{info.Path} could not be exported.");
            }

            return exportPath;
        }
    }
}
