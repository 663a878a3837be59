/*
 * Turns a parsed working-directory argument into a directory path string.
 */
namespace UiPath.Studio.SourceControl.Shared.CLI.Interfaces
{
    public interface IWorkingDirectoryArgumentUtilities
    {
        string ResolveWorkingDirectory(IWorkingDirectoryArgument argument);
    }
}
