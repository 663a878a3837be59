/*
 * Base message contract: every message carries a correlation Guid.
 */
namespace UiPath.TestManagementHub.Common.Messaging;

using System;

public interface IMessage
{
    Guid CorrelationId { get; }
}
