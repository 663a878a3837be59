using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Orchestrator.Folders.Models;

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
    }
}
