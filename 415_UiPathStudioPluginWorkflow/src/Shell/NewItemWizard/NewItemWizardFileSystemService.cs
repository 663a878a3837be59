using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared.Extensions;
using UiPath.Shared.Threading;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Shell.NewItemWizard;

public sealed class NewItemWizardFileSystemService
{
    private readonly IFileSystem _fileSystem;

    public NewItemWizardFileSystemService(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    /// <summary>
    ///     Returns the availability of the given path with the specified directory name.
    /// </summary>
    public bool CheckDirectoryExists(string path, string directoryName)
    {
        return _fileSystem.Directory.Exists(_fileSystem.Path.Combine(path, directoryName));
    }

    /// <summary>
    ///     Returns the availability of the given path with the specified file name and extension.
    /// </summary>
    public bool CheckFileExists(string path, string fileName, string extension)
    {
        return _fileSystem.File.Exists(GetFilePath(path, fileName, extension));
    }

    /// <summary>
    ///     Returns an available directory name in the given path.
    /// </summary>
    public string GetDefaultName(string path, string defaultNameBase, System.Func<string, string, bool> ItemAlreadyExists)
    {
        // Blocks synchronously on the helper; the existence check is already synchronous, so
        // wrapping it in a completed task keeps this call from waiting on I/O. The folder-exists
        // check is handed over as well.
        return DefaultNameHelper.GetDefaultName(
            defaultNameBase,
            defaultName => Task.FromResult(ItemAlreadyExists(path, defaultName)),
            () => _fileSystem.Directory.Exists(path)).GetResult();
    }
    
    /// <summary>
    ///     Returned the combined project folder and project file name separated by a directory separator.
    /// </summary>
    public string GetFilePath(string? location, string fileName, string extension)
    {
        // Trims both parts before combining, so padded input from the wizard still yields a clean
        // path; the extension is appended after combining.
        return _fileSystem.Path.Combine(location?.Trim(), fileName?.Trim()).AddExtension(extension);
    }

    /// <summary>
    ///     Removes invalid name characters from the given string.
    /// </summary>
    public string StripInvalidChars(string s)
    {
        return new string(s
            .Where(c => (c == '.' || !char.IsPunctuation(c)) && !char.IsSeparator(c)
                        && !_fileSystem.Path.GetInvalidFileNameChars().Contains(c))
            .ToArray());
    }
    
    /// <inheritdoc cref="GetDefaultName"/>
    /// <param name="defaultProjectFolder"><inheritdoc cref="IDialogTypeService.SetProperties"/></param>
    public string GetAvailableProjectName(string defaultProjectFolder, string defaultName)
    {
        // Strips the name first so the probed and returned names use only valid characters.
        var defaultProjectName = StripInvalidChars(defaultName);

        return GetDefaultName(defaultProjectFolder, defaultProjectName, CheckDirectoryExists);
    }
    
    /// <inheritdoc cref="GetDefaultName"/>
    internal string GetAvailableProjectFileName(string projectFolder, string defaultName, string extension)
    {
        var defaultProjectName = StripInvalidChars(defaultName);

        // Probes for files with the given extension rather than folders, so a folder with the same
        // name does not count as taken.
        return GetDefaultName(projectFolder, defaultProjectName, (workflowPath, name)
            => CheckFileExists(workflowPath, name, extension));
    }
}
