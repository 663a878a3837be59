/*
 * Asks the user where to save a new form and records that location on a FormIo template. It builds
 * a default name in the current project's directory and shows a save dialog filtered by the
 * factory's open options. If the user confirms, it writes Destination and sets Result on the
 * template.
 */
using System.IO;
using System.IO.Abstractions;
using UiPath.Studio.Forms.FormIo.Interfaces;
using UiPath.Studio.Forms.LocalizationResources;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Forms.FormIo;

internal class FormIoPrompter : IFormIoPrompter
{
    private readonly IDialogService _dialogService;
    private readonly IFormIoFactory _formioFactory;
    private readonly IProjectService _projectService;
    private readonly IFileSystem _fileSystem;

    public FormIoPrompter(
        IDialogService dialogService,
        IFormIoFactory formioFactory,
        IProjectService projectService,
        IFileSystem fileSystem)
    {
        _dialogService = dialogService;
        _formioFactory = formioFactory;
        _projectService = projectService;
        _fileSystem = fileSystem;
    }

    /// <inheritdoc />
    public bool Prompt(IFormIoDocumentTemplate workflowTemplate)
    {
        var projectDirectory = _projectService.CurrentProject.Directory;
        string defaultFileName = _fileSystem.Path.Combine(projectDirectory, Resources.CreateNewFormDefaultName + ".uiform");

        var result = _dialogService.ShowSaveDialog(
                        Resources.CreateNewFormTitle,
                        new[] { _formioFactory.GetOpenOptions() },
                        out _,
                        out var filePath,
                        defaultFileName);

        // Any result other than true leaves Destination and Result untouched, yet the method still
        // returns true below.
        if (result == true)
        {
            // Each form gets its own folder named after the file: choosing C:\P\Form1.uiform
            // creates C:\P\Form1 and sets the destination to C:\P\Form1\Form1.uiform.
            var directory = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath));
            _fileSystem.Directory.CreateDirectory(directory);
            var correctPath = Path.Combine(directory, Path.GetFileName(filePath));
            workflowTemplate.Destination = correctPath;
            workflowTemplate.SetResult(true);
        }

        return true;
    }
}
