/*
 * Mirrors the history provider's entries as preview view models, kept in the provider's order by
 * handling its added and removed events on the dispatcher. It tracks which entry matches the
 * current schema source's indicated data and marks that entry through IsSelected. IsOpen raises
 * Opened or Closed, and deactivation closes the popup. Disposing unsubscribes from the provider
 * and disposes the previews.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Ribbon.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design.Contracts;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Default;

internal class SchemaHistoryPopupViewModel : BaseViewModel, ISchemaHistoryPopupViewModel
{
    private readonly ISchemaHistoryProvider _schemaHistoryProvider;
    private readonly IApplicationIconProvider _applicationIconProvider;
    private readonly IIndicatedDataService _indicatedDataService;
    private readonly IDispatcherService _dispatcherService;
    private readonly ISchemaProvider _schemaProvider;
    private bool _isOpen;
    private HistoryEntryPreviewViewModel _selectedEntry;

    public SchemaHistoryPopupViewModel(
        ISchemaHistoryProvider schemaHistoryProvider,
        IApplicationIconProvider applicationIconProvider,
        IIndicatedDataService indicatedDataService,
        IDispatcherService dispatcherService,
        ISchemaProvider schemaProvider)
    {
        _schemaHistoryProvider = schemaHistoryProvider;
        _applicationIconProvider = applicationIconProvider;
        _indicatedDataService = indicatedDataService;
        _dispatcherService = dispatcherService;
        _schemaProvider = schemaProvider;

        // The initial entries are wrapped in provider order. No entry is selected until an add or
        // remove event changes the selection.
        History = new ObservableCollection<HistoryEntryPreviewViewModel>(_schemaHistoryProvider.History.Select(x =>
            new HistoryEntryPreviewViewModel(applicationIconProvider, indicatedDataService, x)));

        // These subscriptions are undone in OnDispose; while they exist, the provider holds a
        // reference to this view model.
        _schemaHistoryProvider.EntryAdded += OnEntryAdded;
        _schemaHistoryProvider.EntryRemoved += OnEntryRemoved;
    }

    public event EventHandler Opened;

    public event EventHandler Closed;

    public ObservableCollection<HistoryEntryPreviewViewModel> History { get; }

    public HistoryEntryPreviewViewModel SelectedEntry
    {
        get => _selectedEntry;
        set
        {
            // The old entry is cleared before the new one is marked, so this setter leaves at most
            // one entry flagged, and assigning null clears the selection. The view sees the change
            // through each entry's IsSelected.
            if (_selectedEntry is not null)
            {
                _selectedEntry.IsSelected = false;
            }

            _selectedEntry = value;

            if (_selectedEntry is not null)
            {
                _selectedEntry.IsSelected = true;
            }
        }
    }

    public bool IsOpen
    {
        get => _isOpen;
        set
        {
            // The result is discarded, so Opened or Closed fires on every assignment, even when
            // the value is unchanged.
            _ = SetIfChanged(value, ref _isOpen);

            if (_isOpen)
            {
                Opened?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                Closed?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public Task NotifyDeactivateAsync()
    {
        IsOpen = false;
        return Task.CompletedTask;
    }

    protected override void OnDispose()
    {
        base.OnDispose();
        _schemaHistoryProvider.EntryAdded -= OnEntryAdded;
        _schemaHistoryProvider.EntryRemoved -= OnEntryRemoved;
        History.ForEach(h => h.Dispose());
    }

    private void OnEntryAdded(object sender, SchemaHistoryEntryAddedEventArgs e)
    {
        // The collection bound to the view is changed only inside the dispatcher call.
        _dispatcherService.Invoke(() =>
        {
            // Inserting at the provider's index keeps both lists in the same order. This relies on
            // e.Index being valid for the current collection.
            History.Insert(e.Index,
                new HistoryEntryPreviewViewModel(_applicationIconProvider, _indicatedDataService, e.Entry));
            // A new entry made from the current source's indicated data becomes the selection.
            if (_schemaProvider.Source?.IndicateData?.Id == e.Entry.IndicateData.Id)
            {
                SelectedEntry = History[e.Index];
            }
        });
    }

    private void OnEntryRemoved(object sender, SchemaHistoryEntryRemovedEventArgs e)
    {
        _dispatcherService.Invoke(() =>
        {
            // Reselection runs before removal, so the lookup still searches a collection that
            // contains the removed entry.
            if (SelectedEntry?.Entry.Id == e.HistoryEntryId)
            {
                UpdateSelectedEntry();
            }

            History.RemoveWhere(x => x.Entry.Id == e.HistoryEntryId);
        });
    }

    /// <summary>
    /// Finds the entry whose indicated-data Id equals the source's. A missing source or missing
    /// source data clears the selection, and a current selection that already matches is kept.
    /// Otherwise the first match is chosen, or null if there is none.
    /// </summary>
    private void UpdateSelectedEntry()
    {
        var source = _schemaProvider.Source;

        if (source?.IndicateData == null)
        {
            SelectedEntry = null;
            return;
        }

        if (source.IndicateData.Id == SelectedEntry?.Entry?.IndicateData?.Id)
        {
            return;
        }

        SelectedEntry = History.FirstOrDefault(x => x.Entry.IndicateData.Id == source.IndicateData.Id);
    }
}
