// Stand-in for the Web Deploy library (Microsoft.Web.Deployment), which no registry serves here.
// Only the content-path provider is kept; a sync copies the source file or folder to the target
// path on this machine (no remote deployment agent is contacted).
using System;
using System.IO;

namespace Microsoft.Web.Deployment
{
    public enum DeploymentWellKnownProvider
    {
        ContentPath
    }

    public class DeploymentBaseOptions
    {
        public string ComputerName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string AuthenticationType { get; set; }
    }

    public class DeploymentSyncOptions
    {
        public bool DoNotDelete { get; set; }
    }

    public static class DeploymentManager
    {
        public static DeploymentObject CreateObject(DeploymentWellKnownProvider provider, string path, DeploymentBaseOptions baseOptions) =>
            new DeploymentObject(provider, path);
    }

    public sealed class DeploymentObject : IDisposable
    {
        private readonly string _path;

        internal DeploymentObject(DeploymentWellKnownProvider provider, string path)
        {
            _path = path;
        }

        public void SyncTo(DeploymentWellKnownProvider provider, string path, DeploymentBaseOptions baseOptions, DeploymentSyncOptions syncOptions)
        {
            var target = Path.GetFullPath(path);
            if (File.Exists(_path))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(_path, target, true);
                return;
            }
            if (!Directory.Exists(_path))
                throw new FileNotFoundException("Source of the sync not found.", _path);
            if (!syncOptions.DoNotDelete && Directory.Exists(target))
                Directory.Delete(target, true);
            foreach (var file in Directory.GetFiles(_path, "*", SearchOption.AllDirectories))
            {
                var destination = Path.Combine(target, file.Substring(_path.TrimEnd(Path.DirectorySeparatorChar).Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(destination));
                File.Copy(file, destination, true);
            }
        }

        public void Dispose() { }
    }
}
