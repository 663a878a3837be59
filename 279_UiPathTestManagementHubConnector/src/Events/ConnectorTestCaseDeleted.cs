/*
 * Event that names one deleted test case by Id and by ConnectorTestCaseId.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Events
{
    public class ConnectorTestCaseDeleted : EventBase
    {
        public Guid Id { get; set; }

        public Guid ConnectorTestCaseId { get; set; }
    }
}
