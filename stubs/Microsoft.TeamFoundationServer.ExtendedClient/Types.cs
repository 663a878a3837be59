// Stand-in for the Team Foundation version-control client SDK: the value types and events.
using System;
using System.Diagnostics;

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    public enum ItemType { Any, Folder, File }
    public enum RecursionType { None, OneLevel, Full }
    public enum DeletedState { NonDeleted, Deleted, Any }
    public enum LockLevel { None, Checkin, CheckOut, Unchanged }
    public enum SeverityType { Error, Warning }

    [Flags]
    public enum ChangeType
    {
        None = 1, Add = 2, Edit = 4, Encoding = 8, Rename = 16, Delete = 32, Undelete = 64,
        Branch = 128, Merge = 256, Lock = 512, Rollback = 1024, SourceRename = 2048
    }

    public class ItemSpec
    {
        public ItemSpec(string item, RecursionType recursionType) { Item = item; RecursionType = recursionType; }
        public string Item { get; }
        public RecursionType RecursionType { get; }
    }

    public abstract class VersionSpec
    {
        public static readonly VersionSpec Latest = new LatestVersionSpec();
        public abstract string DisplayString { get; }

        /// <summary>"T" is the latest version; "C12" or "12" is changeset 12.</summary>
        public static VersionSpec ParseSingleSpec(string versionSpec, string user)
        {
            var text = versionSpec?.Trim() ?? string.Empty;
            if (text.Equals("T", StringComparison.OrdinalIgnoreCase)) return Latest;
            if (text.StartsWith("C", StringComparison.OrdinalIgnoreCase)) text = text.Substring(1);
            if (int.TryParse(text, out var id) && id > 0) return new ChangesetVersionSpec(id);
            throw new ArgumentException("Invalid version specification: " + versionSpec);
        }
    }

    public sealed class LatestVersionSpec : VersionSpec
    {
        public override string DisplayString => "T";
    }

    public sealed class ChangesetVersionSpec : VersionSpec
    {
        public ChangesetVersionSpec(int changeset) { ChangesetId = changeset; }
        public int ChangesetId { get; }
        public override string DisplayString => "C" + ChangesetId;
    }

    public class Item
    {
        public string ServerItem { get; set; }
        public ItemType ItemType { get; set; }
        public int ChangesetId { get; set; }
    }

    public class ItemSet
    {
        public ItemSet(Item[] items) { Items = items; }
        public Item[] Items { get; }
    }

    public class LocalVersion
    {
        public LocalVersion(string item, int version) { Item = item; Version = version; }
        /// <summary>The local path.</summary>
        public string Item { get; }
        public int Version { get; }
    }

    public class PendingChange
    {
        public ChangeType ChangeType { get; internal set; }
        public ItemType ItemType { get; internal set; }
        public string LocalItem { get; internal set; }
        public string SourceLocalItem { get; internal set; }
        public string ServerItem { get; internal set; }
        public string SourceServerItem { get; internal set; }
        /// <summary>The changeset the change was pended against (0 for an add).</summary>
        public int Version { get; internal set; }
        public bool IsAdd => ChangeType.HasFlag(ChangeType.Add);
        public bool IsEdit => ChangeType.HasFlag(ChangeType.Edit);
        public bool IsDelete => ChangeType.HasFlag(ChangeType.Delete);
        public bool IsRename => ChangeType.HasFlag(ChangeType.Rename);
    }

    public class PendingSet
    {
        public string Name { get; internal set; }
        public string OwnerName { get; internal set; }
        public PendingChange[] PendingChanges { get; internal set; }
    }

    public class Change
    {
        public Item Item { get; internal set; }
        public ChangeType ChangeType { get; internal set; }
    }

    public class Changeset
    {
        public int ChangesetId { get; internal set; }
        public string Comment { get; internal set; }
        public string CommitterDisplayName { get; internal set; }
        public DateTime CreationDate { get; internal set; }
        public Change[] Changes { get; internal set; }
    }

    public class QueryHistoryParameters
    {
        public QueryHistoryParameters(string item, RecursionType recursion) { Item = item; Recursion = recursion; }
        public string Item { get; }
        public RecursionType Recursion { get; }
        public bool IncludeChanges { get; set; }
    }

    public class WorkingFolder
    {
        public WorkingFolder(string serverItem, string localItem) { ServerItem = serverItem; LocalItem = localItem; }
        public string ServerItem { get; }
        public string LocalItem { get; }
    }

    public class CreateWorkspaceParameters
    {
        public CreateWorkspaceParameters(string workspaceName) { WorkspaceName = workspaceName; }
        public string WorkspaceName { get; }
        public string OwnerName { get; set; }
        public WorkingFolder[] Folders { get; set; }
    }

    public class Failure
    {
        public Failure(string code, string message, SeverityType severity, string localItem = null)
        {
            Code = code; Message = message; Severity = severity; LocalItem = localItem;
        }
        public string Code { get; }
        public string Message { get; }
        public SeverityType Severity { get; }
        public string LocalItem { get; }
    }

    public class VersionControlException : Exception
    {
        public VersionControlException(string message, EventLogEntryType logLevel = EventLogEntryType.Error) : base(message) { LogLevel = logLevel; }
        public EventLogEntryType LogLevel { get; }
    }

    public class GettingEventArgs : EventArgs
    {
        public string SourceLocalItem { get; internal set; }
        public string TargetLocalItem { get; internal set; }
        public string ServerItem { get; internal set; }
    }

    public class ExceptionEventArgs : EventArgs
    {
        public Exception Exception { get; internal set; }
        public Failure Failure { get; internal set; }
    }

    public class OperationEventArgs : EventArgs
    {
        public OperationEventArgs(string name) { Name = name; }
        public string Name { get; }
    }

    public class WorkspaceEventArgs : EventArgs
    {
        public WorkspaceEventArgs(Workspace workspace) { Workspace = workspace; }
        public Workspace Workspace { get; }
    }

    public class PendingChangeEventArgs : EventArgs
    {
        public PendingChangeEventArgs(PendingChange change) { PendingChange = change; }
        public PendingChange PendingChange { get; }
    }

    public class ProcessingChangeEventArgs : PendingChangeEventArgs
    {
        public ProcessingChangeEventArgs(PendingChange change) : base(change) { }
    }

    public class CommitCheckinEventArgs : EventArgs
    {
        public CommitCheckinEventArgs(int changesetId, PendingChange[] changes) { ChangesetId = changesetId; Changes = changes; }
        public int ChangesetId { get; }
        public PendingChange[] Changes { get; }
    }

    public delegate void GettingEventHandler(object sender, GettingEventArgs e);
    public delegate void ExceptionEventHandler(object sender, ExceptionEventArgs e);
    public delegate void OperationEventHandler(object sender, OperationEventArgs e);
    public delegate void WorkspaceEventHandler(object sender, WorkspaceEventArgs e);
    public delegate void PendingChangeEventHandler(object sender, PendingChangeEventArgs e);
    public delegate void CommitCheckinEventHandler(object sender, CommitCheckinEventArgs e);
    public delegate void ProcessingChangeEventHandler(object sender, ProcessingChangeEventArgs e);
}
