/*
 * Event listing the ids of several deleted test cases in a single message.
 */
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Events
{
    public class ConnectorTestCasesDeleted : EventBase
    {
        public IEnumerable<Guid> Ids { get; set; }
    }
}
