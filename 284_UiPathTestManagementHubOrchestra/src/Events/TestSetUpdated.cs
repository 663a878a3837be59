/*
 * Event for a modified test set, giving its id and key, its folder's id and key, and an optional
 * modification time.
 */
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Events
{
    public class TestSetUpdated : EventBase
    {
        public long TestSetId { get; set; }

        public Guid TestSetKey { get; set; }

        public long FolderId { get; set; }

        public Guid FolderKey { get; set; }

        public DateTime? LastModificationTime { get; set; }
    }
}
