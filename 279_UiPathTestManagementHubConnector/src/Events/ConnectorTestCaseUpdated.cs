/*
 * Event with the new project, name, description and foreign reference of a test case. AutomationId
 * may be null. Version defaults to "1.0.0" when not set.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Events
{
    public class ConnectorTestCaseUpdated : EventBase
    {
        public Guid Id { get; set; }

        public Guid ProjectId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string ForeignReference { get; set; }

        public Guid ConnectorTestCaseId { get; set; }


        public Guid? AutomationId { get; set; }

        public string Version { get; set; } = "1.0.0";
    }
}
