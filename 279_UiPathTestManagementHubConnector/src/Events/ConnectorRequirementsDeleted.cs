/*
 * Event listing the ids of several deleted requirements in a single message.
 */
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Events
{
    public class ConnectorRequirementsDeleted : EventBase
    {
        public IEnumerable<Guid> Ids { get; set; }
    }
}
