/*
 * Backs the collapsible copied-data panel: its open state, the selected tab between image and text
 * viewers, its width, and a grouped, sorted list of source entries. Open state and tab are read
 * from and written to user settings through the provider. RefreshSourceData sets the viewer
 * availability flags before loading settings, because the saved tab is remapped from them. The
 * source entries view groups and sorts by table identifier then element index, with live filtering
 * on IsAssigned switched on only when showing mapped entries.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Input;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;

namespace UiPath.ClipboardAI.ViewModels.CopiedData
{
    internal class CopiedDataPanelViewModel : BaseViewModel
    {
        private readonly IUserSettingsProvider _userSettingsProvider;

        private bool _displayingCopiedDataPanel;
        private int _copiedDataPanelSelectedTabId;
        /// <summary>
        /// True only while LoadUserSettings runs; SaveUserSettingsAsync returns at once while it is
        /// set, so applying loaded values does not write them back.
        /// </summary>
        private bool _isApplyingUserChanges;

        private bool _hasTextViewer;
        private bool _hasImageViewer;

        private bool _isLoading;

        public CopiedDataPanelViewModel(IUserSettingsProvider userSettingsProvider)
        {
            _userSettingsProvider = userSettingsProvider;
            ShowCopiedDataCommand = new Command(
                () => { OnToggleShowCopiedData(); }
            );

            InitSourceEntriesViewSource();
        }

        public ICommand ShowCopiedDataCommand { get; }

        /// <summary>
        /// Read from user settings on each access rather than cached here.
        /// </summary>
        public int CopiedDataWidth => _userSettingsProvider.UserSettings.MapperCopiedDataWidth;

        public bool DisplayingCopiedDataPanel
        {
            get => _displayingCopiedDataPanel;
            set => SetIfChanged(value, ref _displayingCopiedDataPanel);
        }

        public int CopiedDataPanelSelectedTabId
        {
            get => _copiedDataPanelSelectedTabId;
            set
            {
                if (SetIfChanged(value, ref _copiedDataPanelSelectedTabId))
                {
                    // Saving is started without being awaited; a tab change also changes
                    // IsImageViewerSelected, so that notification is raised too.
                    SaveUserSettingsAsync().DoNotAwait();
                    OnPropertyChanged(nameof(IsImageViewerSelected));
                }
            }
        }

        public bool HasTextViewer
        {
            get => _hasTextViewer;
            set => SetIfChanged(value, ref _hasTextViewer);
        }

        public bool HasImageViewer
        {
            get => _hasImageViewer;
            set
            {
                if (SetIfChanged(value, ref _hasImageViewer))
                {
                    OnPropertyChanged(nameof(IsImageViewerSelected));
                }
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetIfChanged(value, ref _isLoading);
        }

        /// <summary>
        /// Tab 0 is the image tab; it counts as selected only when an image viewer exists.
        /// </summary>
        public bool IsImageViewerSelected =>
            CopiedDataPanelSelectedTabId == 0 && HasImageViewer;

        public CollectionViewSource SourceEntriesViewSource { get; private set; }

        public void RefreshSourceData(
            bool displayCopiedDataPanel,
            bool hasTextViewer,
            bool hasImageViewer)
        {
            // These flags must be set before LoadUserSettings, which picks the tab from them.
            HasTextViewer = hasTextViewer;
            HasImageViewer = hasImageViewer;
            LoadUserSettings();

            // When the caller asks to display the panel, it is opened whatever the settings
            // loaded; otherwise the saved open state is kept.
            if (displayCopiedDataPanel)
            {
                DisplayingCopiedDataPanel = true;
            }
        }

        public Task SaveCopiedDataWidth(int width)
        {
            // Skips the settings update when the width matches the stored value; for example,
            // saving 300 while 300 is stored returns a completed task.
            return width != CopiedDataWidth
                ? _userSettingsProvider.UpdateAsync(us =>
                {
                    us.MapperCopiedDataWidth = width;
                })
                : Task.CompletedTask;
        }

        public void SetSourceEntries(ObservableCollection<DropDownEntryViewModel> entries, bool showOnlyMappedEntries)
        {
            if (showOnlyMappedEntries)
            {
                // The handler is attached only when live filtering is switched on, so repeated
                // calls with true do not add it twice; switching off detaches it.
                if (!SourceEntriesViewSource.IsLiveFilteringRequested)
                {
                    SourceEntriesViewSource.IsLiveFilteringRequested = true;
                    SourceEntriesViewSource.Filter += OnSourceEntriesViewSourceFilter;
                }
            }
            else if (SourceEntriesViewSource.IsLiveFilteringRequested)
            {
                SourceEntriesViewSource.IsLiveFilteringRequested = false;
                SourceEntriesViewSource.Filter -= OnSourceEntriesViewSourceFilter;
            }

            // Source is assigned after the filter setup, so the new entries appear under the
            // current filter state.
            SourceEntriesViewSource.Source = entries;
        }

        private void OnSourceEntriesViewSourceFilter(object sender, FilterEventArgs e)
        {
            // A null item or an entry that is not assigned is rejected.
            var entry = (DropDownEntryViewModel)e.Item;
            e.Accepted = entry?.IsAssigned ?? false;
        }

        private void InitSourceEntriesViewSource()
        {
            SourceEntriesViewSource = new CollectionViewSource();
            // Groups by the table identifier of each entry's schema column; live grouping watches
            // both that nested path and the column itself, so entries regroup when either changes.
            SourceEntriesViewSource.GroupDescriptions.Add(
                new PropertyGroupDescription(
                    $"{nameof(DropDownEntryViewModel.SchemaColumnViewModel)}.{nameof(SchemaColumnViewModel.TableIdentifier)}")
            );
            SourceEntriesViewSource.LiveGroupingProperties.Add(
                $"{nameof(DropDownEntryViewModel.SchemaColumnViewModel)}.{nameof(SchemaColumnViewModel.TableIdentifier)}"
            );
            SourceEntriesViewSource.LiveGroupingProperties.Add(nameof(DropDownEntryViewModel.SchemaColumnViewModel));
            SourceEntriesViewSource.IsLiveGroupingRequested = true;

            // Sorts by table identifier, then by element index within a table.
            SourceEntriesViewSource.SortDescriptions.Add(
                new SortDescription(
                    $"{nameof(DropDownEntryViewModel.SchemaColumnViewModel)}.{nameof(SchemaColumnViewModel.TableIdentifier)}",
                    ListSortDirection.Ascending)
            );
            SourceEntriesViewSource.SortDescriptions.Add(
                new SortDescription(
                    $"{nameof(DropDownEntryViewModel.Element)}.{nameof(SchemaElement.Index)}",
                    ListSortDirection.Ascending)
            );

            // Only registers the property to watch; filtering takes effect once SetSourceEntries
            // requests live filtering and attaches the handler.
            SourceEntriesViewSource.LiveFilteringProperties.Add(nameof(DropDownEntryViewModel.IsAssigned));
        }

        private void OnToggleShowCopiedData()
        {
            // Unlike loading, a toggle from the command is saved to user settings.
            DisplayingCopiedDataPanel = !DisplayingCopiedDataPanel;
            SaveUserSettingsAsync().DoNotAwait();
        }

        private void LoadUserSettings()
        {
            _isApplyingUserChanges = true;
            DisplayingCopiedDataPanel = _userSettingsProvider.UserSettings.MapperCopiedDataIsExpanded;
            var selectedTabId = _userSettingsProvider.UserSettings.MapperCopiedDataSelectedTabId;
            // The saved tab is remapped to an available viewer: a saved 0 stays 0 only with an
            // image viewer, else 1; a saved 1 stays 1 only with a text viewer, else 0; any other
            // value keeps the current tab. For example, saved 0 with no image viewer selects tab
            // 1.
            CopiedDataPanelSelectedTabId =
                selectedTabId switch
                {
                    0 => HasImageViewer ? 0 : 1,
                    1 => HasTextViewer ? 1 : 0,
                    _ => CopiedDataPanelSelectedTabId
                };
            _isApplyingUserChanges = false;
        }

        private Task SaveUserSettingsAsync()
        {
            var userSettings = _userSettingsProvider.UserSettings;
            // Nothing is written while loading, or when both the open state and the tab already
            // match the stored settings; && binds tighter than ||, so the two matches are checked
            // together.
            return _isApplyingUserChanges
                   || userSettings.MapperCopiedDataIsExpanded == DisplayingCopiedDataPanel
                   && userSettings.MapperCopiedDataSelectedTabId == CopiedDataPanelSelectedTabId
                ? Task.CompletedTask
                : _userSettingsProvider.UpdateAsync(us =>
                {
                    us.MapperCopiedDataIsExpanded = DisplayingCopiedDataPanel;
                    us.MapperCopiedDataSelectedTabId = CopiedDataPanelSelectedTabId;
                });
        }
    }
}
