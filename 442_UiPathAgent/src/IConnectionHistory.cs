/*
 * Declares a store of connection entries that can be added or updated, removed, cleared, and
 * round-tripped through a string.
 */
using System.Collections.Generic;

namespace UiPath.Agent
{
    public interface IConnectionHistory
    {
        IReadOnlyCollection<ConnectionEntry> Entries { get; }

        bool AddOrUpdate(ConnectionEntry entry);

        bool Remove(ConnectionEntry entry);

        void Clear();

        string Serialize();

        void Deserialize(string text);
    }
}
