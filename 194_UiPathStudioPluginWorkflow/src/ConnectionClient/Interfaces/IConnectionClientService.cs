using UiPath.ConnectionClient.Contracts;

namespace UiPath.Studio.Plugin.Workflow.ConnectionClient.Interfaces
{
    /// <summary>
    /// Defines a service for handling connections via connections service.
    /// </summary>
    public interface IConnectionClientService
    {
        /// <summary>
        /// Raised when a new connection is created or a broken connection is fixed.
        /// </summary>
        event EventHandler<ConnectionClientEventArgs> ConnectionsChanged;

        /// <summary>
        /// Checks if the connection service is available (is actually reachable).
        /// </summary>
        /// <param name="forceRefresh">If true, it will force a re-check.</param>
        /// <param name="ct">Cancellation token.</param>
        Task<bool> IsConnectionServiceEnabledAsync(bool forceRefresh = false, CancellationToken ct = default);

        /// <summary>
        /// Retrieves the list of connectors (i.e. Salesforce etc).
        /// </summary>
        /// <param name="forceRefresh">If true, will force a re-list.</param>
        /// <param name="ct">Cancellation token.</param>
        Task<IEnumerable<Connector>> ListConnectorsAsync(bool forceRefresh = false, CancellationToken ct = default);

        /// <summary>
        /// Creates a new connection.
        /// </summary>
        /// <param name="connector">The id of the connector.</param>
        Task<Connection> CreateConnectionAsync(string connector);

        /// <summary>
        /// Open the management page.
        /// </summary>
        void ManageConnections();

        /// <summary>
        /// List existing connections for a connector.
        /// </summary>
        /// <param name="connector">The connector id.</param>
        /// <param name="forceRefresh">Force re-listing.</param>
        /// <param name="ct">Cancellation token.</param>
        Task<IEnumerable<Connection>> ListConnectionsAsync(string connector, bool forceRefresh = false, CancellationToken ct = default);

        /// <summary>
        /// Whether the given connection is currently marked as broken.
        /// </summary>
        Task<bool> IsConnectionBrokenAsync(string connectionId);

        /// <summary>
        /// Attempts to repair a broken connection and returns the resulting connection.
        /// </summary>
        Task<Connection> FixConnectionAsync(string connectionId);
    }
}
