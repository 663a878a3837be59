/*
 * Pairs an assembly's local path with its remote path, and converts both to Unix-style paths at
 * construction.
 */
using UiPath.Executor.Debugger.Client.Utils;

namespace UiPath.RemoteDebugging.Agent.Models;

public class CompilationAssembly
{
    public string LocalPath { get; set; }

    public string RemotePath { get; set; }

    public CompilationAssembly(string localPath, string remotePath)
    {
        // Setting the properties later skips this conversion.
        LocalPath = CrossPlatformPath.ConvertToUnixPath(localPath);
        RemotePath = CrossPlatformPath.ConvertToUnixPath(remotePath);
    }
}
