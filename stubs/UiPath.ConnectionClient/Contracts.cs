// Stand-in for the connection client contracts: a connection of the integration service, a connector, the
// connections-changed event and how a connection entry is listed.
using System;

namespace UiPath.ConnectionClient.Contracts
{
    /// <summary>A connection that the user made to a connector's service.</summary>
    public class Connection
    {
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>The connection used when none is chosen.</summary>
        public bool IsDefault { get; set; }
    }

    /// <summary>A service that connections can be made to.</summary>
    public class Connector
    {
    }

    /// <summary>Raised when a connection is created or a broken one is fixed.</summary>
    public class ConnectionClientEventArgs : EventArgs
    {
    }

    /// <summary>What an entry of a connection list is: a connection, or one of the list's own entries.</summary>
    public enum ConnectionUiType
    {
        Regular,
        Separator,
        AddConnection,
        ManageConnections
    }
}
