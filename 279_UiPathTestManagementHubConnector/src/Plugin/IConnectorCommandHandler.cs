/*
 * Handler a connector plugin implements for one domain command type.
 */
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;

public interface IConnectorCommandHandler<T> where T : DomainCommandBase
{
    Task Handle(T message);
}
