/*
 * File-system helpers: ensure a directory exists, and list project.json and package paths.
 */
namespace UiPath.CommandLine.Core.Utils.Contracts;
public interface IPathUtilService
{
    void EnsureDirectoryExists(string path);
    IEnumerable<string> GetProjectJsonPaths(string projectPath);
    IEnumerable<string> GetPackagePaths(string packagesPath);
}
