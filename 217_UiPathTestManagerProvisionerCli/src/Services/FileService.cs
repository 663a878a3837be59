using System.IO.Abstractions;

namespace UiPath.TestManager.Provisioner.Cli.Services;

public class FileService : IFileService
{
    private readonly IFileSystem _fileSystem;

    public FileService(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    /// <summary>
    /// Reads and returns the content of a file
    /// </summary>
    /// <param name="filepath">Path to file</param>
    /// <returns>The content of the file without leading or trailing whitespace</returns>
    public string ReadFileContent(string filepath)
    {
        var fileContent = string.Empty;

        if (_fileSystem.File.Exists(filepath))
        {
            fileContent = _fileSystem.File.ReadAllText(filepath);
        }
        
        return fileContent.Trim();
    }
}
