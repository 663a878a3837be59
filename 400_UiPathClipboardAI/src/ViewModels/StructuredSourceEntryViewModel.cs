/*
 * Manages the source side of one matching row, where the user picks a source from the dropdown
 * entries shared by the schema matching view model. The dropdown is a CollectionViewSource over
 * those shared entries, grouped and sorted by table, and filtered by typed text and, in queryable
 * mode, by a history of entries this source has used. In queryable mode, typed filter text drives
 * a QueryElementViewModel, either reused from the parent's shared query elements or created fresh,
 * and a result can be added and selected. Selecting an entry unassigns the old one, assigns the
 * new one and pushes a cloned element into the base view model. Guard flags make the selection
 * setter ignore values while the view refreshes or items are updated, and closing the dropdown
 * tells the parent whether to add or remove a row.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design;

namespace UiPath.ClipboardAI.ViewModels;

internal class StructuredSourceEntryViewModel : BaseSourceEntryViewModel, IStructuredSourceEntryViewModel
{
    /// <summary>
    /// Passed on to every QueryElementViewModel this class creates.
    /// </summary>
    private readonly IExceptionService _exceptionService;

    /// <summary>
    /// In queryable mode only these entries, plus entries whose query equals the matched
    /// destination's query, pass the dropdown filter; NotifyQueryChanged swaps them for their
    /// counterparts in fresh query results.
    /// </summary>
    private readonly HashSet<DropDownEntryViewModel> _recentlyUsedEntries = new HashSet<DropDownEntryViewModel>();

    private bool _isDropdownOpen;

    private DropDownEntryViewModel _selectedSourceDropDownEntry;

    /// <summary>
    /// Snapshot taken when the dropdown opens; it is compared on close to choose between adding and
    /// removing a row.
    /// </summary>
    private DropDownEntryViewModel _initialSourceDropDownEntry;

    /// <summary>
    /// While true, the SelectedSourceDropDownEntry setter keeps the current selection and only
    /// raises a change notification.
    /// </summary>
    private bool _isRefreshingSourcesView;

    private string _sourcesFilter;

    private QueryElementViewModel _queriedEntry;

    /// <summary>
    /// Same effect as the refresh guard, but driven by NotifyStartUpdatingDropDownItems and
    /// NotifyEndUpdatingDropDownItems, which callers must pair.
    /// </summary>
    private bool _isUpdatingDropDownItems;

    public ICommand UnsetCommand { get; }

    public ICommand SearchEnterPressedCommand { get; }

    public bool IsDropdownOpen
    {
        get
        {
            return _isDropdownOpen;
        }
        set
        {
            // Only a real change runs the open or close handling, and that handling runs before
            // the parent is notified.
            if (!SetIfChanged(value, ref _isDropdownOpen, "IsDropdownOpen"))
            {
                return;
            }
            if (_isDropdownOpen)
            {
                OnDropDownOpened();
            }
            else
            {
                OnDropDownClosed();
            }
            _schemaMatchingViewModel.NotifySourceEntryDropdownStateChanged();
        }
    }

    public string MatchedDestinationIdentifier => _matchingEntryViewModel.DestinationEntryViewModel?.Key;

    public string MatchedDestinationQuery => _matchingEntryViewModel.DestinationEntryViewModel?.Query;

    /// <summary>
    /// Without a transformation, the column's joined values are shown. With one, the one-line value
    /// is shown, wrapped when the column holds more than one value; for example, three values and
    /// "42" give "[42; …]".
    /// </summary>
    public string DisplayValue
    {
        get
        {
            if (string.IsNullOrEmpty(Element?.Transformation))
            {
                return SelectedSourceDropDownEntry?.SchemaColumnViewModel?.JoinedValues;
            }
            if ((SelectedSourceDropDownEntry?.SchemaColumnViewModel?.Values?.Length ?? 0) <= 1)
            {
                return OneLineValue;
            }
            return "[" + OneLineValue + "; …]";
        }
    }

    /// <summary>
    /// With a transformation, emptiness is judged from the element's value; otherwise it is true
    /// only when the column reports all values empty, and a missing column gives false.
    /// </summary>
    public bool DisplayEmpty
    {
        get
        {
            if (!string.IsNullOrEmpty(Element?.Transformation))
            {
                return Element.Value.IsNullOrEmpty();
            }
            bool? allValuesEmpty = SelectedSourceDropDownEntry?.SchemaColumnViewModel?.AllValuesEmpty;
            return allValuesEmpty == true;
        }
    }

    public bool IsDisplayingKey
    {
        get
        {
            // Both source and target must exist; the key is shown only when their keys differ.
            if (_matchingElement.TargetElement != null && _matchingElement.SourceElement != null)
            {
                return _matchingElement.TargetElement.Key != _matchingElement.SourceElement.Key;
            }
            return false;
        }
    }

    public bool IsPillEnabled => _matchingEntryViewModel.IsEnabled;

    public CollectionViewSource SourcesDropDownViewSource { get; }

    public DropDownEntryViewModel SelectedSourceDropDownEntry
    {
        get
        {
            return _selectedSourceDropDownEntry;
        }
        set
        {
            // The incoming value is dropped during refreshes or item updates, and the notification
            // makes the bound control re-read the selection that was kept.
            if (_isRefreshingSourcesView || _isUpdatingDropDownItems)
            {
                OnPropertyChanged("SelectedSourceDropDownEntry");
            }
            else
            {
                if (_selectedSourceDropDownEntry == value)
                {
                    return;
                }
                // The order matters: the old entry is unassigned before the field changes and the
                // new one is assigned after it. The selection is then recorded in history, loading
                // state is copied, and a clone of the entry's element is passed on instead of the
                // element itself.
                _selectedSourceDropDownEntry?.UnassignSource(this);
                SetIfChanged(value, ref _selectedSourceDropDownEntry, "SelectedSourceDropDownEntry");
                _selectedSourceDropDownEntry?.AssignSource(this);
                AddSelectedSourceInHistory();
                base.IsLoading = _selectedSourceDropDownEntry?.IsLoading ?? false;
                OnElementChanged(_selectedSourceDropDownEntry?.Element?.Clone());
                // An entry without an element falls back to showing its query as the key.
                if (_selectedSourceDropDownEntry?.Element == null)
                {
                    SimpleDisplayKey = _selectedSourceDropDownEntry?.Query;
                }
            }
        }
    }

    public QueryElementViewModel QueriedEntry
    {
        get
        {
            return _queriedEntry;
        }
        set
        {
            SetIfChanged(value, ref _queriedEntry, "QueriedEntry");
        }
    }

    public bool DropDownEnabled { get; }

    public bool IsQueryable { get; }

    public string SourcesFilter
    {
        get
        {
            return _sourcesFilter;
        }
        set
        {
            UpdateSourcesFilter(value, SourcesFilterUpdateReason.TypeQuery);
        }
    }

    public StructuredSourceEntryViewModel(SchemaMatchingElement matchingElement, MatchingEntryViewModel matchingEntryViewModel, SchemaMatchingViewModel schemaMatchingViewModel, IExceptionService exceptionService)
        : base(matchingElement, matchingEntryViewModel, schemaMatchingViewModel)
    {
        _exceptionService = exceptionService;
        if (Element != null)
        {
            // The initial selection is the shared entry whose element identifier equals the
            // current element's; if there is none, nothing is assigned.
            _selectedSourceDropDownEntry = schemaMatchingViewModel.DropDownSourceEntries.FirstOrDefault((DropDownEntryViewModel e) => e.Element?.GetIdentifier() == Element?.GetIdentifier());
            _selectedSourceDropDownEntry?.AssignSource(this);
        }
        AddSelectedSourceInHistory();
        IsQueryable = schemaMatchingViewModel.SchemaMatchingTypeViewModel.IsQueryable;
        // The dropdown is disabled only when the matching type generates mappings from the source
        // and is not queryable.
        DropDownEnabled = !schemaMatchingViewModel.SchemaMatchingTypeViewModel.GenerateMappingsFromSource || IsQueryable;
        if (IsQueryable)
        {
            QueriedEntry = new QueryElementViewModel(schemaMatchingViewModel, exceptionService);
        }
        // Grouping, sorting and the filter handler are configured before Source is set; live
        // grouping regroups an entry when its column or table identifier changes.
        SourcesDropDownViewSource = new CollectionViewSource();
        SourcesDropDownViewSource.GroupDescriptions.Add(new PropertyGroupDescription("SchemaColumnViewModel.TableIdentifier"));
        SourcesDropDownViewSource.LiveGroupingProperties.Add("SchemaColumnViewModel.TableIdentifier");
        SourcesDropDownViewSource.LiveGroupingProperties.Add("SchemaColumnViewModel");
        SourcesDropDownViewSource.IsLiveGroupingRequested = true;
        SourcesDropDownViewSource.SortDescriptions.Add(new SortDescription("SchemaColumnViewModel.TableIdentifier", ListSortDirection.Ascending));
        SourcesDropDownViewSource.SortDescriptions.Add(new SortDescription("Element.Index", ListSortDirection.Ascending));
        SourcesDropDownViewSource.Filter += OnSourcesDropDownViewSourceFilter;
        SourcesDropDownViewSource.Source = schemaMatchingViewModel.DropDownSourceEntries;
        UnsetCommand = new Command(OnUnsetCommand);
        SearchEnterPressedCommand = new Command(OnSearchEnterPressedCommand);
    }

    public override string GetQuery()
    {
        return SelectedSourceDropDownEntry?.Query;
    }

    public override void UpdateElement(ISchemaElement element)
    {
        // These derived properties depend on the element, so they are re-raised after the base
        // class swaps or updates it.
        base.UpdateElement(element);
        OnPropertyChanged("IsDisplayingKey");
        OnPropertyChanged("DisplayValue");
        OnPropertyChanged("DisplayEmpty");
    }

    public override void ReplaceElement(ISchemaElement element)
    {
        base.ReplaceElement(element);
        OnPropertyChanged("IsDisplayingKey");
        OnPropertyChanged("DisplayValue");
        OnPropertyChanged("DisplayEmpty");
    }

    public override void SetIsPillEnabled(bool isEnabled)
    {
        base.SetIsPillEnabled(isEnabled);
        SelectedSourceDropDownEntry?.NotifyAssignedSourceIsEnableChanged();
    }

    /// <summary>
    /// Non-queryable sources ignore this call. An entry already in the shared list is selected
    /// directly. Otherwise, the current query's results are pushed to the parent under the refresh
    /// guard, so the selection setter ignores any changes that causes; then the entry is selected,
    /// the view is refreshed and a fresh query element is started. A mapping update is signalled
    /// only for entries that are not loading, and the dropdown closes in both cases.
    /// </summary>
    public void AddQueriedEntry(DropDownEntryViewModel dropDownEntryViewModel)
    {
        if (!IsQueryable)
        {
            return;
        }
        DropDownEntryViewModel dropDownEntryViewModel2 = _schemaMatchingViewModel.DropDownSourceEntries.FirstOrDefault((DropDownEntryViewModel e) => e == dropDownEntryViewModel);
        if (dropDownEntryViewModel2 != null)
        {
            SelectedSourceDropDownEntry = dropDownEntryViewModel2;
            if (!dropDownEntryViewModel2.IsLoading)
            {
                _schemaMatchingViewModel.NotifyUserMappingUpdated();
            }
            IsDropdownOpen = false;
        }
        else
        {
            _isRefreshingSourcesView = true;
            _schemaMatchingViewModel.NotifyQueryResultsUpdated(QueriedEntry, true);
            _isRefreshingSourcesView = false;
            SelectedSourceDropDownEntry = dropDownEntryViewModel;
            RefreshSourcesDropDownViewSource();
            QueriedEntry = new QueryElementViewModel(_schemaMatchingViewModel, _exceptionService);
            if (!dropDownEntryViewModel.IsLoading)
            {
                _schemaMatchingViewModel.NotifyUserMappingUpdated();
            }
            IsDropdownOpen = false;
        }
    }

    public override bool IsActive()
    {
        // Also counts as active while the dropdown is open.
        if (!base.IsActive())
        {
            return IsDropdownOpen;
        }
        return true;
    }

    public void NotifyElementLoading()
    {
        base.IsLoading = true;
    }

    /// <summary>
    /// If the changed query equals this source's query in any case, the selection moves to the
    /// result with the same value, else to the first result, or to null when there are no results.
    /// History entries with that query are replaced by their counterparts, and any without one are
    /// dropped; they are collected into a list first so the set is not modified while it is being
    /// enumerated.
    /// </summary>
    public void NotifyQueryChanged(QueryElementViewModel queryElement)
    {
        DropDownEntryViewModel[] array = queryElement.AllResults.ToArray();
        if (queryElement.Query.Equals(GetQuery(), StringComparison.InvariantCultureIgnoreCase))
        {
            DropDownEntryViewModel correspondingDropDownEntryViewModel = GetCorrespondingDropDownEntryViewModel(_selectedSourceDropDownEntry, array, useDefaultValue: true);
            SelectedSourceDropDownEntry = correspondingDropDownEntryViewModel;
        }
        List<DropDownEntryViewModel> list = (from recentlyUsed in _recentlyUsedEntries
            where queryElement.Query.Equals(recentlyUsed.Query, StringComparison.InvariantCultureIgnoreCase)
            select recentlyUsed).ToList();
        list.ForEach(delegate(DropDownEntryViewModel e)
        {
            _recentlyUsedEntries.Remove(e);
        });
        foreach (DropDownEntryViewModel item in list)
        {
            DropDownEntryViewModel correspondingDropDownEntryViewModel2 = GetCorrespondingDropDownEntryViewModel(item, array, useDefaultValue: false);
            if (correspondingDropDownEntryViewModel2 != null)
            {
                _recentlyUsedEntries.Add(correspondingDropDownEntryViewModel2);
            }
        }
    }

    public void NotifyPillRemoved()
    {
        SelectedSourceDropDownEntry?.UnassignSource(this);
    }

    public void NotifyStartUpdatingDropDownItems()
    {
        _isUpdatingDropDownItems = true;
    }

    public void NotifyEndUpdatingDropDownItems()
    {
        _isUpdatingDropDownItems = false;
    }

    /// <summary>
    /// Not queryable: the filter is left as it is. Queryable: the filter resets to empty when there
    /// is no destination query or the current query equals it; otherwise it becomes the current
    /// query. For example, destination "total" and current "amount" give the filter "amount".
    /// </summary>
    private void OnDropDownOpened()
    {
        _initialSourceDropDownEntry = _selectedSourceDropDownEntry;
        if (IsQueryable)
        {
            if (MatchedDestinationQuery.IsNullOrEmpty())
            {
                UpdateSourcesFilter(string.Empty, SourcesFilterUpdateReason.OpenDropdown);
                return;
            }
            string value = ((GetQuery() == MatchedDestinationQuery) ? string.Empty : GetQuery());
            UpdateSourcesFilter(value, SourcesFilterUpdateReason.OpenDropdown);
        }
    }

    private void OnDropDownClosed()
    {
        // A changed selection asks the parent to add a row; an unchanged one asks it to remove the
        // last row. Add mode is disabled either way.
        if (_initialSourceDropDownEntry != _selectedSourceDropDownEntry)
        {
            _schemaMatchingViewModel.TryAddNewEntry();
        }
        else
        {
            _schemaMatchingViewModel.TryRemoveLastEntry();
        }
        _matchingEntryViewModel.DisableAddMode();
    }

    private void OnElementChanged(ISchemaElement element)
    {
        // Queryable sources update the element in place and start a forced transformation without
        // awaiting it; others replace the element outright.
        if (IsQueryable)
        {
            UpdateElement(element?.Clone());
            TransformationsViewModel.RefreshTransformationAsync(true).DoNotAwait();
        }
        else
        {
            ReplaceElement(element?.Clone());
        }
    }

    /// <summary>
    /// Queryable mode first hides the entry whose query equals the applied filter value, then keeps
    /// only history entries or entries matching the destination's query. The remaining entries pass
    /// when the filter is blank or occurs, in any case, in the entry's key or value.
    /// </summary>
    private void OnSourcesDropDownViewSourceFilter(object sender, FilterEventArgs e)
    {
        DropDownEntryViewModel entry = (DropDownEntryViewModel)e.Item;
        if (IsQueryable)
        {
            if (entry.Query.Equals(GetAppliedFilterValue(), StringComparison.InvariantCultureIgnoreCase))
            {
                e.Accepted = false;
                return;
            }
            bool flag = MatchedDestinationQuery?.Equals(entry.Element?.GetQuery()) ?? false;
            if (!_recentlyUsedEntries.Contains(entry) && !flag)
            {
                e.Accepted = false;
                return;
            }
        }
        e.Accepted = SourcesFilter.IsNullOrWhiteSpace() || entry.Key.IndexOf(SourcesFilter, StringComparison.OrdinalIgnoreCase) != -1 || entry.Value?.IndexOf(SourcesFilter, StringComparison.OrdinalIgnoreCase) != -1;
    }

    /// <summary>
    /// Falls back from the formatted filter text to the destination's query, and then to this
    /// source's own query.
    /// </summary>
    private string GetAppliedFilterValue()
    {
        string text = SourcesFilter.FormatValue();
        if (!text.IsNullOrEmpty())
        {
            return text;
        }
        return GetDefaultFilterValue();
    }

    private string GetDefaultFilterValue()
    {
        if (!MatchedDestinationQuery.IsNullOrEmpty())
        {
            return MatchedDestinationQuery;
        }
        return GetQuery();
    }

    private void OnUnsetCommand()
    {
        _matchingEntryViewModel.IsEnabled = false;
    }

    /// <summary>
    /// Blank filter text does nothing. In queryable mode, Enter adds the only query result when no
    /// entry is visible. In non-queryable mode, Enter selects the only visible entry. In every
    /// other case it does nothing.
    /// </summary>
    private void OnSearchEnterPressedCommand()
    {
        if (SourcesFilter.IsNullOrWhiteSpace())
        {
            return;
        }
        DropDownEntryViewModel[] array = SourcesDropDownViewSource.View.Cast<DropDownEntryViewModel>().ToArray();
        if (IsQueryable && !array.Any() && QueriedEntry.AllResults.Count() == 1)
        {
            AddQueriedEntry(QueriedEntry.AllResults.First());
            IsDropdownOpen = false;
        }
        else if (!IsQueryable && array.Length == 1)
        {
            SelectedSourceDropDownEntry = array[0];
            IsDropdownOpen = false;
        }
    }

    private void RefreshSourcesDropDownViewSource()
    {
        // Guarded because refreshing may push a different selection while items are filtered in
        // and out.
        _isRefreshingSourcesView = true;
        SourcesDropDownViewSource.View.Refresh();
        _isRefreshingSourcesView = false;
    }

    private void UpdateSourcesFilter(string value, SourcesFilterUpdateReason updateReason)
    {
        _isRefreshingSourcesView = true;
        // Change notifications fire only on a real change, but the query handling and view refresh
        // always run, so reopening with the same text still refreshes.
        if (_sourcesFilter != value)
        {
            OnPropertyChanging("SourcesFilter");
            _sourcesFilter = value;
            OnPropertyChanged("SourcesFilter");
        }
        OnQueryChanged(updateReason);
        RefreshSourcesDropDownViewSource();
        _isRefreshingSourcesView = false;
    }

    /// <summary>
    /// A shared query element with the same query becomes QueriedEntry, and the previous one is
    /// aborted unless it is itself shared; it is reloaded only for typed input. Otherwise, a shared
    /// QueriedEntry is replaced by a fresh one so the shared element is not overwritten, and the
    /// new request allows the cache only when the dropdown is opening.
    /// </summary>
    private void OnQueryChanged(SourcesFilterUpdateReason updateReason)
    {
        if (!IsQueryable)
        {
            return;
        }
        string query = GetAppliedFilterValue();
        QueryElementViewModel queryElementViewModel = _schemaMatchingViewModel.QueryElements.FirstOrDefault((QueryElementViewModel e) => e.Query != null && e.Query.Equals(query, StringComparison.InvariantCultureIgnoreCase));
        bool flag = _schemaMatchingViewModel.QueryElements.Any((QueryElementViewModel e) => e == QueriedEntry);
        if (queryElementViewModel != null)
        {
            if (!flag)
            {
                QueriedEntry.Abort();
            }
            QueriedEntry = queryElementViewModel;
            if (updateReason == SourcesFilterUpdateReason.TypeQuery)
            {
                QueriedEntry.ReloadQueryAsync().DoNotAwait();
            }
        }
        else
        {
            if (flag)
            {
                QueriedEntry = new QueryElementViewModel(_schemaMatchingViewModel, _exceptionService);
            }
            bool isQueryCacheEnabled = updateReason == SourcesFilterUpdateReason.OpenDropdown;
            QueryElementViewModel.UpdateQueryRequest request = new QueryElementViewModel.UpdateQueryRequest(GetAppliedFilterValue(), isQueryCacheEnabled);
            QueryElementViewModel queriedEntry = QueriedEntry;
            if (queriedEntry != null)
            {
                queriedEntry.UpdateQueryAsync(request).DoNotAwait();
            }
        }
    }

    /// <summary>
    /// Matches on Value, and only when the current entry has an element. For example, current value
    /// "10" against results "5" and "10" gives "10"; with no match, the first result is returned
    /// when useDefaultValue is set and null otherwise, so empty results always give null.
    /// </summary>
    private DropDownEntryViewModel GetCorrespondingDropDownEntryViewModel(DropDownEntryViewModel currentEntry, DropDownEntryViewModel[] newEntries, bool useDefaultValue)
    {
        DropDownEntryViewModel dropDownEntryViewModel = (useDefaultValue ? newEntries.FirstOrDefault() : null);
        return newEntries.FirstOrDefault((DropDownEntryViewModel e) => currentEntry.Element != null && e.Value == currentEntry.Value) ?? dropDownEntryViewModel;
    }

    private void AddSelectedSourceInHistory()
    {
        if (_selectedSourceDropDownEntry != null)
        {
            _recentlyUsedEntries.Add(_selectedSourceDropDownEntry);
        }
    }

    private enum SourcesFilterUpdateReason
    {
        OpenDropdown,
        TypeQuery
    }
}
