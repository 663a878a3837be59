/*
 * Event with the new project, name, description and foreign reference of the requirement
 * identified by Id and ConnectorRequirementId.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Events
{
    public class ConnectorRequirementUpdated : EventBase
    {
        public Guid Id { get; set; }

        public Guid ProjectId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string ForeignReference { get; set; }

        public Guid ConnectorRequirementId { get; set; }
    }
}
