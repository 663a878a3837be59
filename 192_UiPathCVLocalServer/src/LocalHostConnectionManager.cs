/*
 * Tracks the Guids of hosts free for reuse in an immutable set. Each change swaps in a new set, so
 * a set read earlier stays unchanged; duplicate adds and missing removes do nothing.
 */
using System;
using System.Collections.Immutable;

namespace UiPath.CVLocalServer;
class LocalHostConnectionManager
{
    internal ImmutableHashSet<Guid> AvailableConnections { get; private set; } = ImmutableHashSet.Create<Guid>();

    internal void RegisterAvailableConnection(Guid connId)
    {
        AvailableConnections = AvailableConnections.Add(connId);
    }

    internal void UnregisterConnection(Guid connId)
    {
        AvailableConnections = AvailableConnections.Remove(connId);
    }
}
