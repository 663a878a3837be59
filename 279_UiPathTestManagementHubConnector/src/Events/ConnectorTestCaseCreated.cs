/*
 * Event raised when a connector test case is created. It carries its project, name, description,
 * foreign reference and id. Version defaults to "1.0.0".
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Events
{
    public class ConnectorTestCaseCreated : EventBase
    {
        public Guid ProjectId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string ForeignReference { get; set; }

        public Guid ConnectorTestCaseId { get; set; }


        public string Version { get; set; } = "1.0.0";
    }
}
