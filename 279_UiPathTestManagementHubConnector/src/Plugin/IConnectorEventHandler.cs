/*
 * Handler a connector plugin implements for one event type.
 */
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;

public interface IConnectorEventHandler<T> where T : EventBase
{
    Task Handle(T message);
}
