/*
 * Event that names one deleted requirement by Id and by ConnectorRequirementId.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Events
{
    public class ConnectorRequirementDeleted : EventBase
    {
        public Guid Id { get; set; }

        public Guid ConnectorRequirementId { get; set; }
    }
}
