using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// The recent source schemas the user indicated, newest first, from which a source can be indicated again.
/// </summary>
internal interface ISchemaHistoryProvider
{
    IReadOnlyList<SchemaHistoryEntry> History { get; }

    event EventHandler<SchemaHistoryEntryAddedEventArgs> EntryAdded;

    event EventHandler<SchemaHistoryEntryRemovedEventArgs> EntryRemoved;

    /// <summary>Puts a detected source schema at the top of the history.</summary>
    Task PrependAsync(ISchemaContext schemaContext);

    /// <summary>Moves an entry that was used again to the top of the history.</summary>
    Task PromoteHistoryEntry(string historyEntryId);

    /// <summary>The indicated data of an entry, marked as coming from the history; null for an unknown id.</summary>
    Task<IndicateElementData?> IndicateEntryAsync(string historyEntryId);
}
