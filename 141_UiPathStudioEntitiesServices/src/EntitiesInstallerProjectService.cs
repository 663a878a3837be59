using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.Entities.Services
{
    /// <summary>
    /// The project side of an entities installation in a process that holds no project domain: the
    /// installation counts only when its saved data folder is there, since no entities assembly is
    /// compiled in such a process.
    /// </summary>
    public sealed class EntitiesInstallerProjectService : IEntitiesInstallerProjectService
    {
        public Task<bool> InstallAsync(IEntitiesProjectInstallParams installParams, CancellationToken ct = default)
        {
            ct.ThrowIfCancellationRequested();
            return Task.FromResult(!string.IsNullOrEmpty(installParams.DataPath) && Directory.Exists(installParams.DataPath));
        }
    }
}
