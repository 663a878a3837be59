using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// The copies of this session, newest first and at most the given number: a detected source is put in front (one
/// copied again from the history moves to the front instead), the oldest goes when there are too many. Indicating
/// an entry gives its indicated data again, marked as coming from the history.
/// </summary>
internal class SchemaHistoryProvider : ISchemaHistoryProvider
{
    private readonly List<SchemaHistoryEntry> _history = new();
    private readonly object _lock = new();
    private readonly ITaggedLogger _logger;
    private readonly int _maxEntries;

    public SchemaHistoryProvider(
        IPersistenceService persistenceService,
        IApplicationIconProvider applicationIconProvider,
        ITaggedLoggerFactory loggerFactory,
        IFileSystemService fileSystemService,
        ITelemetryService telemetryService,
        int maxEntries)
    {
        _logger = loggerFactory.Create<SchemaHistoryProvider>();
        _maxEntries = maxEntries;
    }

    public event EventHandler<SchemaHistoryEntryAddedEventArgs> EntryAdded;

    public event EventHandler<SchemaHistoryEntryRemovedEventArgs> EntryRemoved;

    public IReadOnlyList<SchemaHistoryEntry> History
    {
        get
        {
            lock (_lock)
            {
                return _history.ToArray();
            }
        }
    }

    /// <summary>Only a detected source (a schema, no error) is kept.</summary>
    public Task PrependAsync(ISchemaContext schemaContext)
    {
        var indicateData = schemaContext?.IndicateData;
        if (indicateData == null || schemaContext.Schema == null || schemaContext.Exception != null)
        {
            return Task.CompletedTask;
        }

        if (indicateData.IsFromHistory && indicateData.HistoryEntryId != null)
        {
            return PromoteHistoryEntry(indicateData.HistoryEntryId);
        }

        Insert(new SchemaHistoryEntry(indicateData.Id, indicateData));
        return Task.CompletedTask;
    }

    public Task PromoteHistoryEntry(string historyEntryId)
    {
        var entry = Remove(historyEntryId);
        if (entry != null)
        {
            Insert(entry);
        }

        return Task.CompletedTask;
    }

    public Task<IndicateElementData?> IndicateEntryAsync(string historyEntryId)
    {
        SchemaHistoryEntry entry;
        lock (_lock)
        {
            entry = _history.FirstOrDefault(e => e.Id == historyEntryId);
        }

        if (entry == null)
        {
            _logger.Warning?.Write($"History entry {historyEntryId} is not in the history.");
            return Task.FromResult<IndicateElementData?>(null);
        }

        entry.IndicateData.IsFromHistory = true;
        entry.IndicateData.HistoryEntryId = entry.Id;
        return Task.FromResult<IndicateElementData?>(entry.IndicateData);
    }

    private void Insert(SchemaHistoryEntry entry)
    {
        SchemaHistoryEntry dropped = null;
        lock (_lock)
        {
            _history.Insert(0, entry);
            if (_history.Count > _maxEntries)
            {
                dropped = _history[_history.Count - 1];
                _history.RemoveAt(_history.Count - 1);
            }
        }

        EntryAdded?.Invoke(this, new SchemaHistoryEntryAddedEventArgs(entry, 0));
        if (dropped != null)
        {
            EntryRemoved?.Invoke(this, new SchemaHistoryEntryRemovedEventArgs(dropped.Id));
        }
    }

    private SchemaHistoryEntry Remove(string historyEntryId)
    {
        SchemaHistoryEntry entry;
        lock (_lock)
        {
            entry = _history.FirstOrDefault(e => e.Id == historyEntryId);
            if (entry == null)
            {
                return null;
            }

            _history.Remove(entry);
        }

        EntryRemoved?.Invoke(this, new SchemaHistoryEntryRemovedEventArgs(historyEntryId));
        return entry;
    }
}
