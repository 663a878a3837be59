namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// One entry of the schema history: its id and the indicated data the schema was detected from.
/// </summary>
internal class SchemaHistoryEntry
{
    public SchemaHistoryEntry(string id, IndicateElementData indicateData)
    {
        Id = id;
        IndicateData = indicateData;
    }

    public string Id { get; }

    public IndicateElementData IndicateData { get; }
}

internal class SchemaHistoryEntryAddedEventArgs : EventArgs
{
    public SchemaHistoryEntryAddedEventArgs(SchemaHistoryEntry entry, int index = 0)
    {
        Entry = entry;
        Index = index;
    }

    public SchemaHistoryEntry Entry { get; }

    /// <summary>The entry's position in the history (0: the newest).</summary>
    public int Index { get; }
}

internal class SchemaHistoryEntryRemovedEventArgs : EventArgs
{
    public SchemaHistoryEntryRemovedEventArgs(string historyEntryId)
    {
        HistoryEntryId = historyEntryId;
    }

    public string HistoryEntryId { get; }
}
