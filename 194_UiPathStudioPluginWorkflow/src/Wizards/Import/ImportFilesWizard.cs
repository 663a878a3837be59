using System.IO.Abstractions;
using System.Windows.Input;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.ProjectItems;

namespace UiPath.Studio.Plugin.Workflow.Wizards.Import;

/// <summary>
/// A project tree action that imports files: it offers a button on the tree's items; the button
/// asks for files (with the derived wizard's dialog title and filters) and hands them to the
/// derived wizard with the folder to import into (the folder clicked, the folder of the file
/// clicked, else the project's folder). A failed import shows the wizard's failure text; the tree
/// is refreshed afterwards either way.
/// </summary>
public abstract class ImportFilesWizard : IActionUiService<IProjectItem>
{
    protected readonly IFileSystem _fileSystem;
    protected readonly IProjectService _projectService;
    protected readonly IProjectUIService _projectUiService;
    protected readonly IDialogService _dialogService;
    protected readonly ICommandFactory _commandFactory;
    protected readonly IMessageBoxService _messageBoxService;
    protected readonly IResourceIconsService _resourceIconsService;
    protected readonly IApplicationStateService _applicationStateService;

    /// <summary>The command of the tree button; the derived wizard creates it over Execute and CanExecute.</summary>
    protected ICommandBase _importCommand;

    protected ImportFilesWizard(IFileSystem fileSystem, IProjectService projectService, IProjectUIService projectUiService,
        IDialogService dialogService, ICommandFactory commandFactory, IMessageBoxService messageBoxService,
        IResourceIconsService resourceIconsService, IApplicationStateService applicationStateService)
    {
        _fileSystem = fileSystem;
        _projectService = projectService;
        _projectUiService = projectUiService;
        _dialogService = dialogService;
        _commandFactory = commandFactory;
        _messageBoxService = messageBoxService;
        _resourceIconsService = resourceIconsService;
        _applicationStateService = applicationStateService;
    }

    protected abstract PersistenceOptions[] ImportOptions { get; }

    protected abstract string DialogTitle { get; }

    protected abstract string FailedToImportDescription { get; }

    protected abstract string ButtonLabel { get; }

    protected abstract string _iconKey { get; }

    /// <summary>Copies the chosen files into the destination folder.</summary>
    protected abstract void ImportFiles(string destinationPath, string[] fileNames);

    /// <summary>The import button, on folders, files and the project's root.</summary>
    public IEnumerable<ActionControlDescription> EnumerateActions(IProjectItem item)
    {
        if (item == null || !IsImportTarget(item))
        {
            yield break;
        }

        yield return new ButtonDescription
        {
            IsEnabled = CanExecute(item),
            IsVisible = true,
            Label = ButtonLabel,
            Command = _importCommand,
            CommandParameter = item,
            IconBrush = _resourceIconsService?.GetBrushFromKey(_iconKey)
        };
    }

    protected bool CanExecute(IProjectItem item)
        => item != null && _projectService.CurrentProject != null && _applicationStateService.CanEditProject();

    protected void Execute(IProjectItem item)
    {
        var destinationPath = GetDestinationFolder(item);
        if (destinationPath == null)
        {
            return;
        }

        var confirmed = _dialogService.ShowOpenDialog(DialogTitle, ImportOptions, out _, out var fileNames);
        if (confirmed != true || fileNames == null || fileNames.Length == 0)
        {
            return;
        }

        try
        {
            ImportFiles(destinationPath, fileNames);
        }
        catch (Exception ex)
        {
            ex.Trace();
            _messageBoxService.ShowError(FailedToImportDescription);
        }
        finally
        {
            _projectUiService.Refresh(null);
        }
    }

    /// <summary>Copies a file, replacing nothing: a file already at the target stays.</summary>
    protected static void ImportFile(IFileSystem fileSystem, string sourcePath, string targetPath)
    {
        var targetDirectory = fileSystem.Path.GetDirectoryName(targetPath);
        if (!string.IsNullOrEmpty(targetDirectory) && !fileSystem.Directory.Exists(targetDirectory))
        {
            fileSystem.Directory.CreateDirectory(targetDirectory);
        }
        fileSystem.File.Copy(sourcePath, targetPath, false);
    }

    private static bool IsImportTarget(IProjectItem item)
        => item.ProjectItemType is ProjectItemType.Folder or ProjectItemType.File or ProjectItemType.Root or ProjectItemType.ProjectDirectory;

    private string GetDestinationFolder(IProjectItem item)
    {
        switch (item?.ProjectItemType)
        {
            case ProjectItemType.Folder:
                return item.Location;
            case ProjectItemType.File:
                return _fileSystem.Path.GetDirectoryName(item.Location);
            default:
                return _projectService.CurrentProject?.Directory;
        }
    }
}
