/*
 * Connection settings for an activity without bindings. Only ConnectionId is an InArgument,
 * evaluated at runtime; the others are plain values.
 */
using System.Activities;

namespace UiPath.Shared.Activities.ConnectionService.Contracts
{
    public interface IConnectionServiceActivityWithoutBindings
    {
        string ConnectionAccountName { get; set; }

        InArgument<string> ConnectionId { get; set; }

        /// <summary>
        /// Read-only, while the other three members can be set.
        /// </summary>
        string Connector { get; }

        bool UseConnectionService { get; set; }
    }
}
