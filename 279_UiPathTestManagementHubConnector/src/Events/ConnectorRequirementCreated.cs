/*
 * Event raised when a connector requirement is created. It carries the project, name, description,
 * foreign reference and ConnectorRequirementId.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Events
{
    public class ConnectorRequirementCreated : EventBase
    {
        public Guid ProjectId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string ForeignReference { get; set; }

        public Guid ConnectorRequirementId { get; set; }
    }
}
