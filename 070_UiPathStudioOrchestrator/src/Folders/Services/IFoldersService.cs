using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Shared;
using UiPath.Studio.Orchestrator.Folders.Models;
using UiPath.Studio.Orchestrator.Folders.Models.Dtos;

namespace UiPath.Studio.Orchestrator.Folders.Services
{
    /// <summary>
    /// Reads the server's folders and the resources of the current folder.
    /// </summary>
    public interface IFoldersService : ICloudService
    {
        /// <summary>Raised after each refresh with the new context, which is null without a connection.</summary>
        event EventHandler<IFoldersContext> ContextChanged;

        IFoldersContext Context { get; }

        /// <summary>Reads the folders again and makes the given folder the current one.</summary>
        Task RefreshAsync(IOnlineServicesConnectionSettings connectionSettings, long folderId, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>The robot users of the current folder whose name holds the filter (all without one); none without a current folder.</summary>
        Task<IEnumerable<RobotsFromFolderModel>> GetUsersForCurrentFolderAsync(string nameFilter = null);

        /// <summary>The machines of the current folder (those the robot may use, when one is given) whose name holds the filter; none without a current folder.</summary>
        Task<IEnumerable<MachineDto>> GetMachinesForCurrentFolderAsync(long? robotId, string nameFilter = null);

        /// <summary>
        /// The robot sessions on the machine in the current folder (of the robot, when one is given) whose machine name holds the
        /// filter; for a project of another framework than Portable (cross-platform), the Windows sessions only.
        /// </summary>
        Task<IEnumerable<MachineSessionRuntimeDto>> GetConnectedMachinesForCurrentFolderAsync(long machineId, TargetFramework targetFramework, long? robotId, string nameFilter = null);
    }
}
