/*
 * Connection settings: account name, connection id as a workflow argument, a read-only connector,
 * and a flag for using the connection service.
 */
using System.Activities;

namespace UiPath.Shared.Activities.ConnectionService.Contracts;

public interface IConnectionServiceActivityWithoutBindings
{
    string ConnectionAccountName { get; set; }

    InArgument<string> ConnectionId { get; set; }

    string Connector { get; }

    bool UseConnectionService { get; set; }
}
