/*
 * Envelope given to raw-message subscribers, holding a message's correlation id, send time,
 * runtime type name and JSON form.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.SimpleServiceBus.Messages;

public class RawMessage : IEvent
{
    public Guid CorrelationId { get; set; }

    public DateTime Timestamp { get; set; }

    public string MessageType { get; set; }

    public string SerializedMessage { get; set; }
}
