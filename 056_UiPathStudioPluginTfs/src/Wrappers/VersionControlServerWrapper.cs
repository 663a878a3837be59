/*
 * Adapts the library's version control server to the plugin interface. Each of the nine server
 * events is re-raised by a wrapper event of the same name, with the original sender and arguments,
 * so subscribers attach only to the wrapper. Workspaces are returned as WorkspaceWrapper objects,
 * or as null when the server returns none. The other calls pass straight through to the server.
 */
using System;
using System.Collections.Generic;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;
using UiPath.Studio.Plugin.Tfs.Interfaces;

namespace UiPath.Studio.Plugin.Tfs.Wrappers
{
    public class VersionControlServerWrapper : IVersionControlServer
    {
        private readonly VersionControlServer _versionControl;

        public event GettingEventHandler Getting;
        public event ExceptionEventHandler NonFatalError;
        public event OperationEventHandler OperationFinished;
        public event OperationEventHandler OperationStarting;
        public event WorkspaceEventHandler PendingChangesChanged;
        public event PendingChangeEventHandler NewPendingChange;
        public event CommitCheckinEventHandler CommitCheckin;
        public event PendingChangeEventHandler UndonePendingChange;
        public event ProcessingChangeEventHandler BeforeCheckinPendingChange;

        public VersionControlServerWrapper(VersionControlServer versionControl)
        {
            // A null server is rejected here, so every member can use _versionControl without a
            // null check.
            _versionControl = versionControl ?? throw new ArgumentNullException(nameof(versionControl));

            // Each lambda captures the wrapper, so the server's events keep the wrapper reachable
            // for as long as the server is. ?.Invoke skips the call when no one has subscribed to
            // the wrapper event. Nothing unsubscribes these handlers, so two wrappers around one
            // server both relay every event.
            _versionControl.Getting += (sender, e) => Getting?.Invoke(sender, e);
            _versionControl.NonFatalError += (sender, e) => NonFatalError?.Invoke(sender, e);
            _versionControl.OperationFinished += (sender, e) => OperationFinished?.Invoke(sender, e);
            _versionControl.OperationStarting += (sender, e) => OperationStarting?.Invoke(sender, e);
            _versionControl.PendingChangesChanged += (sender, e) => PendingChangesChanged?.Invoke(sender, e);
            _versionControl.NewPendingChange += (sender, e) => NewPendingChange?.Invoke(sender, e);
            _versionControl.CommitCheckin += (sender, e) => CommitCheckin?.Invoke(sender, e);
            _versionControl.UndonePendingChange += (sender, e) => UndonePendingChange?.Invoke(sender, e);
            _versionControl.BeforeCheckinPendingChange += (sender, e) => BeforeCheckinPendingChange?.Invoke(sender, e);
        }

        public string AuthorizedUser => _versionControl.AuthorizedUser;

        public bool Canceled
        {
            // Reads and writes the server's own cancel flag, so setting it here sets it on the
            // server.
            get => _versionControl.Canceled;
            set => _versionControl.Canceled = value;
        }

        /// <summary>
        /// Returns null when the server has no team project collection.
        /// </summary>
        public Uri CollectionUri => _versionControl.TeamProjectCollection?.Uri;

        public void Authenticate()
        {
            // Authenticates the collection that the server belongs to.
            _versionControl.TeamProjectCollection.Authenticate();
        }

        public IWorkspace CreateWorkspace(CreateWorkspaceParameters createWorkspaceParameters)
        {
            // A null workspace from the server is returned as null, not wrapped.
            var workspace = _versionControl.CreateWorkspace(createWorkspaceParameters);

            if (workspace != null)
            {
                return new WorkspaceWrapper(workspace);
            }

            return null;
        }

        public ItemSet GetItems(string path, VersionSpec version, RecursionType recursion, DeletedState deletedState, ItemType itemType)
        {
            return _versionControl.GetItems(path, version, recursion, deletedState, itemType);
        }

        public int GetLatestChangesetId()
        {
            return _versionControl.GetLatestChangesetId();
        }

        public IWorkspace GetWorkspace(string workspaceName, string workspaceOwner)
        {
            var workspace = _versionControl.GetWorkspace(workspaceName, workspaceOwner);

            if (workspace != null)
            {
                // Same wrapping rule as CreateWorkspace: a found workspace is wrapped, and a
                // missing one gives null.
                return new WorkspaceWrapper(workspace);
            }

            return null;
        }

        public IEnumerable<Changeset> QueryHistory(QueryHistoryParameters parameters)
        {
            return _versionControl.QueryHistory(parameters);
        }

        public IEnumerable<PendingSet> QueryPendingSets(ItemSpec[] items)
        {
            // Passes null for the workspace name and owner filters, so pending sets are returned
            // for the items no matter which workspace or user holds them.
            return _versionControl.QueryPendingSets(items, null, null);
        }
    }
}
