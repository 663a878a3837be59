using System;
using System.Collections.Generic;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace UiPath.Studio.Plugin.Tfs.Interfaces
{
    public interface IVersionControlServer
    {
        event GettingEventHandler Getting;
        event ExceptionEventHandler NonFatalError;
        event OperationEventHandler OperationFinished;
        event OperationEventHandler OperationStarting;
        event WorkspaceEventHandler PendingChangesChanged;
        event PendingChangeEventHandler NewPendingChange;
        event CommitCheckinEventHandler CommitCheckin;
        event PendingChangeEventHandler UndonePendingChange;
        event ProcessingChangeEventHandler BeforeCheckinPendingChange;

        string AuthorizedUser { get; }

        bool Canceled { get; set; }

        Uri CollectionUri { get; }

        void Authenticate();

        IWorkspace CreateWorkspace(CreateWorkspaceParameters createWorkspaceParameters);

        ItemSet GetItems(string path, VersionSpec version, RecursionType recursion, DeletedState deletedState, ItemType itemType);

        int GetLatestChangesetId();

        IWorkspace GetWorkspace(string workspaceName, string workspaceOwner);

        IEnumerable<Changeset> QueryHistory(QueryHistoryParameters parameters);

        IEnumerable<PendingSet> QueryPendingSets(ItemSpec[] items);
    }
}
