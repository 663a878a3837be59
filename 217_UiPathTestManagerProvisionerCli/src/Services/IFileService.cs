/*
 * Reads a whole file's content as a string from a path.
 */
namespace UiPath.TestManager.Provisioner.Cli.Services;

public interface IFileService
{
    string ReadFileContent(string filepath);
}
