using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.TeamFoundation.VersionControl.Client;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared;

namespace UiPath.Studio.Plugin.Tfs.Interfaces
{
    /// <summary>
    /// Runs workspace operations one at a time and keeps the status of local items.
    /// </summary>
    public interface ITfsSession : IDisposable
    {
        event EventHandler<PendingChange> OnCheckInProgress;

        bool IsServiceAvailable { get; }

        bool IsBusy { get; }

        string AuthorizedUser { get; }

        Task<SourceControlOperationResult> ExecuteAndMonitorAffectedItemsAsync(Func<IWorkspace, bool> action, bool runSynchronously = false);

        Task<TResult> ExecuteAsync<TResult>(Func<IWorkspace, TResult> action, bool runSynchronously = false);

        Task<TfsItem> GetStatusAsync(string path, IGetStatusOptions options = null, bool runSynchronously = false);

        Task<List<PendingSet>> QueryPendingSets(string serverItem, bool runSynchronously);

        void CancelCurrentOperation();
    }
}
