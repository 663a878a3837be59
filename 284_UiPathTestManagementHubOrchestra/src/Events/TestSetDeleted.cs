/*
 * Event naming a deleted test set by both its numeric id and GUID key.
 */
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Events
{
    public class TestSetDeleted : EventBase
    {
        public long TestSetId { get; set; }

        public Guid TestSetKey { get; set; }
    }
}
