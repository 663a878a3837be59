/*
 * Drives the grouping, sorting and text filtering of the matching-entries list held in the schema
 * matching view model's shared CollectionViewSource. The constructor adds a group description on
 * each entry's group SortIndex and hooks a filter handler. CollectionSourceChanged installs the
 * sort descriptions, precomputes destination and source groupings, and builds the sorting options
 * for the matching type. Picking an option runs its action, which rewrites each entry's SortIndex
 * and Group, and then refreshes the view so that it re-sorts on those numbers. ElementsUpdated
 * parks a non-destination option until the next filter change restores it, and the selected
 * option's index is kept in the session cache.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.ClipboardAI.ViewModels.SchemaMatchingTypes;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Shared.Activities.Design;
using System.Windows.Data;
using System.Windows.Input;
using UiPath.ClipboardAI.Properties;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.ClipboardAI.ViewModels
{
    internal class SearchEntriesPanelViewModel : BaseViewModel
    {
        #region Constants

        /// <summary>
        /// The cached value is the position of the selected option within SortingOptions, and
        /// InitSortingOptions reads it back as an int.
        /// </summary>
        private const string CacheKey = "MapperSortingOption";

        #endregion
        
        #region Fields
        
        private readonly CollectionViewSource _collectionViewSource;
        private readonly ISchemaMatchingViewModel _schemaMatchingViewModel;
        private readonly ISessionCacheService _sessionCacheService;

        private ISchemaMatchingTypeViewModel _schemaMatchingTypeViewModel;
        private SortingOption[] _sortingOptions;
        private SortingOption _selectedSortingOption;
        private string _matchingEntriesFilter;
        private bool _isFilterEnabled;

        /// <summary>
        /// Holds the option that ElementsUpdated cleared, so that RestoreSelectedSortingOption can
        /// select it again later.
        /// </summary>
        private SortingOption _lastSelectedSortingOption;
        private bool _isSortingEnabled;
        /// <summary>
        /// These groupings are built in CollectionSourceChanged and reused by SortByDestination and
        /// SortBySource on each sort, instead of being rebuilt.
        /// </summary>
        private List<MatchingEntriesGroup> _sortByDestinationGroups;
        private List<MatchingEntriesGroup> _sortBySourceGroups;
        /// <summary>
        /// Set to true after a refresh has run the filter over the current entries. ElementsUpdated
        /// resets it so that SearchGotFocus refreshes again while filter text is present.
        /// </summary>
        private bool _searchIsAppliedForAllElements;

        #endregion

        #region Constructors

        public SearchEntriesPanelViewModel(ISchemaMatchingViewModel schemaMatchingViewModel, ISessionCacheService sessionCacheService)
        {
            _schemaMatchingViewModel = schemaMatchingViewModel;
            _sessionCacheService = sessionCacheService;
            _collectionViewSource = schemaMatchingViewModel.MatchingEntriesViewSource;
            // Grouping is by the group's numeric SortIndex, so groups appear in the order the
            // sorting actions number them, not in object order.
            _collectionViewSource.GroupDescriptions.Add(new PropertyGroupDescription(nameof(MatchingEntryViewModel.Group) + "." + nameof(MatchingEntriesGroup.SortIndex)));
            // The filter handler runs for every item on each Refresh of the view.
            _collectionViewSource.Filter += OnMatchingEntriesViewSourceFilter;

            EnableFilterCommand = new Command(() =>
            {
                IsFilterEnabled = true;
                // Raises the event so the view can move keyboard focus into the search box.
                FocusSearchTextBox?.Invoke(this, EventArgs.Empty);
            });
            DisableFilterCommand = new Command(() =>
            {
                IsFilterEnabled = false;
                // Clearing the text goes through the setter, which refreshes the view so that
                // every entry passes the filter again.
                MatchingEntriesFilter = string.Empty;
            });
            IsSortingEnabled = true;
        }

        #endregion

        #region Properties

        public SortingOption[] SortingOptions
        {
            get => _sortingOptions;
            set => SetIfChanged(value, ref _sortingOptions);
        }
        
        public SortingOption SelectedSortingOption 
        {
            get => _selectedSortingOption;
            set
            {
                // Nothing is re-sorted unless SetIfChanged reports a change.
                if (!SetIfChanged(value, ref _selectedSortingOption))
                    return;
                
                OnPropertyChanged(nameof(IsSelectedSortingOptionDefault));

                // Null is a valid selection, set by ElementsUpdated, and it leaves entries in
                // their current order.
                if (_selectedSortingOption == null) return;
                // Caching is skipped until InitSortingOptions has recorded a type view model.
                // InitSortingOptions records it before selecting, so its own selection is cached
                // too.
                if (_schemaMatchingTypeViewModel != null)
                {
                    _sessionCacheService.Add(CacheKey, Array.IndexOf(SortingOptions, SelectedSortingOption));
                }
                // A fresh choice discards any parked option, so RestoreSelectedSortingOption
                // cannot bring the old one back.
                LastSelectedSortingOption = null;
                // The action renumbers SortIndex and reassigns Group on the entries, and the
                // refresh makes the sort descriptions pick up the new values.
                _selectedSortingOption.SortingAction(_collectionViewSource);
                RefreshCollection();
            }
        }
        
        public SortingOption LastSelectedSortingOption
        {
            get => _lastSelectedSortingOption;
            private set => SetIfChanged(value, ref _lastSelectedSortingOption);
        }

        /// <summary>
        /// True when the first option, destination order, is selected. It is also true when there
        /// are no options and nothing is selected, because both sides are then null.
        /// </summary>
        public bool IsSelectedSortingOptionDefault => SelectedSortingOption == SortingOptions?.FirstOrDefault();

        public string MatchingEntriesFilter
        {
            get => _matchingEntriesFilter;
            set
            {
                if (SetIfChanged(value, ref _matchingEntriesFilter))
                {
                    // Re-filters first. Passing false means a still-selected option is not re-run;
                    // only a parked option is restored.
                    RefreshCollection();
                    RestoreSelectedSortingOption(false);
                }
            }
        }

        public bool IsFilterEnabled
        {
            get => _isFilterEnabled;
            set => SetIfChanged(value, ref _isFilterEnabled);
        }

        public bool IsSortingEnabled
        {
            get => _isSortingEnabled;
            set => SetIfChanged(value, ref _isSortingEnabled);
        }

        #endregion

        #region Public members

        public event EventHandler FocusSearchTextBox;
        
        public ICommand EnableFilterCommand { get; }
        public ICommand DisableFilterCommand { get; }
        
        public void SearchGotFocus()
        {
            // Skips the refresh when the view has already been filtered since the last element
            // update, or when there is no filter text to apply.
            if (_searchIsAppliedForAllElements || MatchingEntriesFilter.IsNullOrEmpty())
                return;
            
            RefreshCollection();
        }

        public void ElementsUpdated()
        {
            // New or changed elements have not yet been run through the filter.
            _searchIsAppliedForAllElements = false;
            
            // Destination order stays active after an element update. Any other option is parked
            // and cleared so the entries keep their current positions.
            if (SelectedSortingOption == null || SelectedSortingOption.Name == UiPath_ClipboardAI.DestinationOrder)
                return;
            
            LastSelectedSortingOption = SelectedSortingOption;
            // The order of these two lines matters: the setter returns at its null check before it
            // would clear LastSelectedSortingOption.
            SelectedSortingOption = null;
        }

        public void CollectionSourceChanged(ISchemaMatchingTypeViewModel schemaMatchingTypeViewModel)
        {
            // Clearing first keeps repeated calls from stacking duplicate sort descriptions. The
            // unstructured-to-unstructured type is left with no sorting at all.
            _collectionViewSource.SortDescriptions.Clear();
            
            if (schemaMatchingTypeViewModel is UnstructuredToUnstructuredTypeViewModel)
                return;

            // Sort keys, in order: entries not in add mode first (false sorts before true), then
            // the group's SortIndex, then the entry's own SortIndex.
            _collectionViewSource.SortDescriptions.Add(new SortDescription(nameof(MatchingEntryViewModel.IsInAddMode), ListSortDirection.Ascending));
            _collectionViewSource.SortDescriptions.Add(new SortDescription(nameof(MatchingEntryViewModel.Group) + "." + nameof(MatchingEntriesGroup.SortIndex), ListSortDirection.Ascending));
            _collectionViewSource.SortDescriptions.Add(new SortDescription(nameof(MatchingEntryViewModel.SortIndex), ListSortDirection.Ascending));

            // When mappings come from the source, entries are grouped once by source table and no
            // sorting options are built.
            if (schemaMatchingTypeViewModel.GenerateMappingsFromSource)
            {
                GroupBySourceElements();
                return;
            }

            GenerateSortByDestinationGroups();
            GenerateSortBySourceGroups();
            
            InitSortingOptions(schemaMatchingTypeViewModel);
        }

        public void RefreshCollection()
        {
            _collectionViewSource.View?.Refresh();
            _searchIsAppliedForAllElements = true;
        }

        #endregion

        #region Non-public members

        private void GroupBySourceElements()
        {
            // Entries are renumbered in source-table order before grouping, so the group indices
            // follow that order.
            var orderedMatchingEntries = OrderByContainingGroup(_collectionViewSource.Source as ObservableCollection<MatchingEntryViewModel>).ToArray();
            orderedMatchingEntries.ForEachWithIndex((elem, index) => elem.SortIndex = index);
            
            // Groups without a table come first, because false sorts before true. OrderBy is
            // stable, so table groups keep their creation order.
            var groups = GenerateGroups(orderedMatchingEntries, fromTarget: false)
                .OrderBy(g => g.TableKey != null)
                .ToList();
            groups.ForEachWithIndex((elem, index) => elem.SortIndex = index);

            ApplyGroupToMatchingEntries(groups);
            
            RefreshCollection();
        }

        private IEnumerable<MatchingEntryViewModel> OrderByContainingGroup(ObservableCollection<MatchingEntryViewModel> matchingEntries)
        {
            //Get order of groups as in destination order. Later the sources will be sorted into same order as their destinations belong to.
            var groupsOrder = new Dictionary<string, int>();
            // Maps each table identifier (the empty string for entries outside a table) to the
            // rank of its first appearance when sources are ordered by Index. For example, indices
            // 0 in table A, 1 in no table, 2 in A and 3 in B give A→0, ""→1, B→2.
            matchingEntries.Select(m => m.MatchingElement.SourceElement).OrderBy(e => e?.Index).Select(e => e.GetTableIdentifier()??string.Empty).Distinct()
            .ForEachWithIndex((group, index) =>
            {
                groupsOrder[group] = index;
            });
            
            // OrderBy is stable, so entries within one group keep their collection order. The
            // query is lazy and is evaluated by the caller's ToArray.
            var result = matchingEntries.OrderBy(m =>
            {
                var group = m.MatchingElement.SourceElement.GetTableIdentifier() ?? string.Empty;
                return groupsOrder[group];
            });

            return result;
        }

        private void InitSortingOptions(ISchemaMatchingTypeViewModel schemaMatchingTypeViewModel)
        {
            // For the same matching type as before, the existing options are kept and the current
            // selection is reapplied, or the parked option is restored.
            if (_schemaMatchingTypeViewModel?.Type == schemaMatchingTypeViewModel.Type)
            {
                RestoreSelectedSortingOption(true);
                return;
            }
            _schemaMatchingTypeViewModel = schemaMatchingTypeViewModel;
            
            switch (_schemaMatchingTypeViewModel.Type)
            {
                case SchemaMatchingType.StructuredToStructured:
                    // The first entry is destination order, which IsSelectedSortingOptionDefault
                    // and the cache fallback treat as the default.
                    SortingOptions = new[]
                    {
                        new SortingOption(UiPath_ClipboardAI.DestinationOrder, SortByDestination),
                        new SortingOption(UiPath_ClipboardAI.SourceOrder, SortBySource),
                        new SortingOption(UiPath_ClipboardAI.MatchedFirst, SortByMatchedFirst)
                    };
                    
                    break;
                case SchemaMatchingType.UnstructuredToStructured:
                    // Source order is listed but disabled and has no action, so a cached index
                    // that points at it falls back to the first option.
                    SortingOptions = new[]
                    {
                        new SortingOption(UiPath_ClipboardAI.DestinationOrder, SortByDestination),
                        new SortingOption(UiPath_ClipboardAI.SourceOrder, null, isEnabled: false),
                        new SortingOption(UiPath_ClipboardAI.NonemptyFirst, SortByNonEmptyFirst),
                    };
                    
                    break;
                default:
                    // Returning here skips the cache lookup and leaves the selection unchanged.
                    SortingOptions = Array.Empty<SortingOption>();
                    return;
            }

            // For example, a cached 1 under UnstructuredToStructured points at the disabled source
            // order, so destination order is selected instead. Selecting through the setter then
            // caches the new index.
            if (_sessionCacheService.TryGetValue(CacheKey, out var s))
            {
                var value = (int) s;
                var cachedSortingOption = SortingOptions[value];
                SelectedSortingOption = cachedSortingOption.IsEnabled ? cachedSortingOption : SortingOptions.FirstOrDefault();
            }
            else
            {
                SelectedSortingOption = SortingOptions.FirstOrDefault();
            }
        }

        private void RestoreSelectedSortingOption(bool reapplySorting)
        {
            // If ElementsUpdated cleared the selection, the parked option is selected again. The
            // setter then sorts, refreshes and clears the parked value. When nothing is parked,
            // nothing changes.
            if (SelectedSortingOption == null)
            {
                SelectedSortingOption = LastSelectedSortingOption;
                return;
            }
            
            // The action is re-run only on request, from InitSortingOptions for an unchanged type,
            // because the entries may have changed since the last sort.
            if (reapplySorting)
            {
                SelectedSortingOption.SortingAction(_collectionViewSource);
                RefreshCollection();
            }
        }

        /// <summary>
        /// Numbers entries with one running index across the precomputed destination groups. For
        /// example, groups of 2 and 3 entries get SortIndex 0–1 and 2–4. Group is reset as well
        /// because the other options reassign groups.
        /// </summary>
        private void SortByDestination(CollectionViewSource collectionViewSource)
        {           
            var index = 0;
            foreach (var group in _sortByDestinationGroups)
            {
                foreach (var matchingEntryViewModel in group.Elements)
                {
                    matchingEntryViewModel.Group = group;
                    matchingEntryViewModel.SortIndex = index++;
                }
            }
        }
       
        /// <summary>
        /// Entries that have a source element come first, in source Index order, and the rest
        /// follow.
        /// </summary>
        private void SortBySource(CollectionViewSource collectionViewSource)
        {
            (collectionViewSource.Source as ObservableCollection<MatchingEntryViewModel>)
                .OrderByDescending(elem => elem.SourceEntryViewModel.HasElement)
                .ThenBy(elem => elem.SourceEntryViewModel.Index)
                .ForEachWithIndex((elem, index) => elem.SortIndex = index);

            // Groups without a table come first, then groups holding at least one entry with a
            // source element. Their new SortIndex drives the group order in the view.
            var groups = _sortBySourceGroups
                .OrderBy(g => g.TableKey != null)
                .ThenByDescending(g => g.Elements.Any(e => e.SourceEntryViewModel.HasElement))
                .ToList();
            groups.ForEachWithIndex((elem, index) => elem.SortIndex = index);
            
            ApplyGroupToMatchingEntries(groups);
        }

        /// <summary>
        /// Ranks entries as follows: those with a source element first, then targets outside tables
        /// before table targets, then enabled before disabled, then destination index. Groups are
        /// rebuilt from this order.
        /// </summary>
        private void SortByMatchedFirst(CollectionViewSource collectionViewSource)
        {
            var items = (collectionViewSource.Source as ObservableCollection<MatchingEntryViewModel>)
                .OrderByDescending(elem => elem.SourceEntryViewModel.HasElement)
                .ThenBy(elem => elem.MatchingElement.TargetElement.IsPartOfTable())
                .ThenByDescending(elem => elem.IsEnabled)
                .ThenBy(elem => elem.DestinationEntryViewModel.Index)
                .ToArray();
            items.ForEachWithIndex((elem, index) => elem.SortIndex = index);

            var groups = GenerateGroups(items);
            ApplyGroupToMatchingEntries(groups);
        }

        /// <summary>
        /// Same ranking as SortByMatchedFirst, except the first key is whether the source entry has
        /// a value.
        /// </summary>
        private void SortByNonEmptyFirst(CollectionViewSource collectionViewSource)
        {
            var items = (collectionViewSource.Source as ObservableCollection<MatchingEntryViewModel>)
                .OrderByDescending(elem => elem.SourceEntryViewModel.HasValue)
                .ThenBy(elem => elem.MatchingElement.TargetElement.IsPartOfTable())
                .ThenByDescending(elem => elem.IsEnabled)
                .ThenBy(elem => elem.DestinationEntryViewModel.Index)
                .ToArray();
            items.ForEachWithIndex((elem, index) => elem.SortIndex = index);

            var groups = GenerateGroups(items);
            ApplyGroupToMatchingEntries(groups);
        }

        /// <summary>
        /// Points each entry at its group, whose SortIndex the group description and sort
        /// descriptions read.
        /// </summary>
        private static void ApplyGroupToMatchingEntries(List<MatchingEntriesGroup> groups)
        {
            foreach (var group in groups)
            {
                foreach (var element in group.Elements)
                {
                    element.Group = group;
                }
            }
        }

        private void OnMatchingEntriesViewSourceFilter(object sender, FilterEventArgs e)
        {
            var entry = (MatchingEntryViewModel)e.Item;
            // Blank or whitespace filter text accepts every entry; otherwise each entry decides
            // through its own Filter method.
            e.Accepted = MatchingEntriesFilter.IsNullOrWhiteSpace() || entry.Filter(MatchingEntriesFilter);
        }

        private void GenerateSortByDestinationGroups()
        {
            // Entries are ordered by their target elements through OrderByPriorityAndTableBounds
            // before grouping.
            var orderedMatchingEntries = (_collectionViewSource.Source as ObservableCollection<MatchingEntryViewModel>)
                .OrderByPriorityAndTableBounds(e => e.MatchingElement.TargetElement);
            
            _sortByDestinationGroups = GenerateGroups(orderedMatchingEntries);
        }
        
        private void GenerateSortBySourceGroups()
        {
            // The collection order is used as it stands.
            var orderedMatchingEntries = _collectionViewSource.Source as ObservableCollection<MatchingEntryViewModel>;
            _sortBySourceGroups = GenerateGroups(orderedMatchingEntries);
        }
        
        /// <summary>
        /// Walks entries in the given order. Each table gets one group matched by TableKey, and
        /// that group is reused even when its entries are not adjacent. Each run of consecutive
        /// non-table entries opens a new group without a table. For example, A-table, x, y,
        /// A-table, z gives [A: 2 entries], [x, y], [z], numbered 0, 1, 2 in creation order.
        /// </summary>
        private static List<MatchingEntriesGroup> GenerateGroups(IEnumerable<MatchingEntryViewModel> orderedMappings, bool fromTarget = true)
        {
            var groupIndex = 0;
            // Starts as true so that the first non-table entry opens a group, which guarantees
            // Last() has a group to add to.
            var tableAdded = true;
            var categoryGroup = new List<MatchingEntriesGroup>();
            foreach (var matchingEntry in orderedMappings)
            {
                if (fromTarget
                        ? matchingEntry.MatchingElement.TargetElement.TryGetTable(out var table)
                        : matchingEntry.MatchingElement.SourceElement.TryGetTable(out table))
                {
                    // A linear search by key, so table entries that are far apart still land in
                    // the same group.
                    var matchingEntriesGroup = categoryGroup.FirstOrDefault(g => g.TableKey == table.Key);
                    if (matchingEntriesGroup is null)
                    {
                        matchingEntriesGroup = new MatchingEntriesGroup(groupIndex++, table);
                        categoryGroup.Add(matchingEntriesGroup);
                    }
                    matchingEntriesGroup.AddElement(matchingEntry);

                    tableAdded = true;
                    continue;
                }

                if (tableAdded)
                    categoryGroup.Add(new MatchingEntriesGroup(groupIndex++, null));

                tableAdded = false;
                categoryGroup.Last().AddElement(matchingEntry);
            }

            return categoryGroup;
        }

        #endregion
    }
}
