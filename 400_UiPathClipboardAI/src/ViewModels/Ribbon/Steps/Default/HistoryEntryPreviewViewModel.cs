/*
 * An app preview for one schema history entry, built from the entry's indicated data. Its
 * selection flag is set by the history popup to mark the entry that matches the current schema
 * source.
 */
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Default;

internal class HistoryEntryPreviewViewModel : AppPreviewViewModel
{
    private bool _isSelected;

    public HistoryEntryPreviewViewModel(
        IApplicationIconProvider applicationIconProvider,
        IIndicatedDataService indicatedDataService,
        SchemaHistoryEntry entry)
        : base(applicationIconProvider, indicatedDataService, entry.IndicateData)
    {
        Entry = entry;
    }

    public bool IsSelected
    {
        get => _isSelected;
        set => SetIfChanged(value, ref _isSelected);
    }

    public SchemaHistoryEntry Entry { get; }
}
