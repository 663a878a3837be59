/*
 * Backs the commit history dialog. SetItems wraps the history entries and WithRootPath sets the
 * path being inspected; after that the view drives everything through SelectedItems. Each
 * assignment of SelectedItems re-sorts the selection newest first and refreshes the context menu,
 * the details text and the change list. Change lists come from IRevisionDiffService one request at
 * a time: a request that arrives while another runs is parked and replayed afterwards, and
 * single-entry results are cached on the entry. ShowChangesCommand turns a menu choice into a pair
 * of RevisionInfo values and hands them to IShowChangesUiService to show a visual diff.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Models;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using UiPath.Studio.SourceControl.Shared.Models;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.SourceControl.Shared.ViewModels
{
    public class HistoryDialogViewModel : DialogViewModelBase
    {
        private readonly IControlDescriptionFactory _controlDescriptionFactory;
        private readonly IFileSystem _fileSystem;
        private readonly IRevisionDiffService _revisionDiffService;
        private readonly IShowChangesUiService _showChangesUiService;
        private string _details;
        /// <summary>
        /// True while a Diff call is being awaited; GetChangesAsync uses it to keep only one
        /// request in flight.
        /// </summary>
        private bool _isUpdatingChangesAsync;
        /// <summary>
        /// The latest request that arrived while busy; a newer one overwrites it, so intermediate
        /// selections are never fetched.
        /// </summary>
        private UpdateChangesArgs _pendingUpdateChangesArgs;
        private HistoryItemViewModel _selectedItem;
        /// <summary>
        /// Starts empty rather than null so that Count checks elsewhere need no null guard, and the
        /// setter keeps it that way.
        /// </summary>
        private IList<HistoryItemViewModel> _selectedItems = new HistoryItemViewModel[0];

        public HistoryDialogViewModel(
            ICommandFactory commandFactory,
            IControlDescriptionFactory controlDescriptionFactory,
            IShowChangesUiService showChangesUiService,
            IRevisionDiffService revisionDiffService,
            IFileSystem fileSystem)
            : base(commandFactory)
        {
            _controlDescriptionFactory = controlDescriptionFactory;
            _showChangesUiService = showChangesUiService;
            _revisionDiffService = revisionDiffService;
            _fileSystem = fileSystem;
            Title = Resources.CommitHistory;
            // Every menu item shares this one command and differs only in its
            // ShowChangesCommandArgs, so ShowChangesCanExecute decides per argument.
            ShowChangesCommand = commandFactory.CreateTaskCommand<ShowChangesCommandArgs>(
                ShowChangesExecute,
                ShowChangesCanExecute);
        }

        /// <summary>
        /// Null while a request runs or when nothing is selected; the setter raises nothing, so
        /// callers notify the view with explicit OnPropertyChanged calls.
        /// </summary>
        public IReadOnlyCollection<IChange> Changes { get; private set; }

        /// <summary>
        /// Holds the task of the latest UpdateChanges call, because that method is async void and
        /// cannot be awaited directly.
        /// </summary>
        internal Task CurrentUpdateChangesTask { get; set; }

        /// <summary>
        /// A description for the selected history item.
        /// </summary>
        public string Details
        {
            get => _details;
            set => SetIfChanged(value, ref _details);
        }

        /// <summary>
        /// True only when RootPath names an existing file and not a folder; it decides whether
        /// comparisons can fall back to RootPath.
        /// </summary>
        public bool HasFileRoot { get; private set; }

        public IReadOnlyCollection<ActionControlDescription> HistoryEntryMenuItems
        {
            // Rebuilt on every read, so UpdateMenu only has to raise a notification. Zero or one
            // selected entries get the three single-entry comparisons; two or more get only the
            // range comparison.
            get
            {
                if (SelectedItems.Count < 2)
                    return GenerateSingleEntryContextMenu().AsReadOnly();

                return GenerateMultipleEntryContextMenu().AsReadOnly();
            }
        }

        public IReadOnlyCollection<HistoryItemViewModel> Items { get; private set; }

        public string RootPath { get; private set; }

        public HistoryItemViewModel SelectedItem
        {
            get => _selectedItem;
            // Assigning this alone raises only its own notification; the details, menu and changes
            // refresh only when SelectedItems is set.
            set
            {
                SetIfChanged(value, ref _selectedItem);
            }
        }

        public IList<HistoryItemViewModel> SelectedItems
        {
            get => _selectedItems;
            set
            {
                // A null selection becomes empty, and the copy is ordered newest first, so First()
                // is the newest and Last() the oldest selected entry for ranges and labels.
                value = value ?? new HistoryItemViewModel[0];
                value = value.OrderByDescending(entry => entry.Date).ToList();

                // Update runs only when SetIfChanged reports a change.
                if (SetIfChanged(value, ref _selectedItems))
                {
                    Update();
                }
            }
        }

        public TaskCommand<ShowChangesCommandArgs> ShowChangesCommand { get; }

        /// <summary>
        /// Sets the items for this dialog's grid and sets the selected item to the first one.
        /// </summary>
        public void SetItems(IEnumerable<HistoryItem> modelItems)
        {
            modelItems = modelItems ?? new List<HistoryItem>(0);

            Items = new ReadOnlyCollection<HistoryItemViewModel>(modelItems
                .Select(model => new HistoryItemViewModel(model))
                .ToList());

            // Only SelectedItem is set here and SelectedItems is left as it was, so no change list
            // is requested until the view assigns a selection.
            SelectedItem = Items.FirstOrDefault();
        }

        /// <summary>
        /// Returns this so the call can be chained after construction; a whitespace path keeps the
        /// default title.
        /// </summary>
        public HistoryDialogViewModel WithRootPath(string path)
        {
            RootPath = path;
            // Checked once here; HasFileRoot is not refreshed if the file later appears or
            // disappears.
            HasFileRoot = _fileSystem.File.Exists(path);

            if (!string.IsNullOrWhiteSpace(path))
            {
                Title = string.Format(Resources.CommitHistoryForPath, path);
            }

            return this;
        }

        private ActionControlDescription CreateCompareSelectedItems()
        {
            return _controlDescriptionFactory.CreateCommandDescription(
                Resources.CompareSeleced,
                ShowChangesCommand,
                new ShowChangesCommandArgs { Comparison = ComparisonType.CompareMultipleSelection });
        }

        private ActionControlDescription CreateCompareWithLatest()
        {
            return _controlDescriptionFactory.CreateCommandDescription(
                Resources.CompareWithLatest,
                ShowChangesCommand,
                new ShowChangesCommandArgs { Comparison = ComparisonType.CompareWithLatest });
        }

        private ActionControlDescription CreateCompareWithLocal()
        {
            return _controlDescriptionFactory.CreateCommandDescription(
                Resources.CompareWithLocal,
                ShowChangesCommand,
                new ShowChangesCommandArgs { Comparison = ComparisonType.CompareWithLocal });
        }

        private ActionControlDescription CreateCompareWithPrevious()
        {
            return _controlDescriptionFactory.CreateCommandDescription(
                Resources.CompareWithPrevious,
                ShowChangesCommand,
                new ShowChangesCommandArgs { Comparison = ComparisonType.CompareWithPrevious });
        }

        private List<ActionControlDescription> GenerateMultipleEntryContextMenu()
        {
            return new List<ActionControlDescription>
            {
                CreateCompareSelectedItems()
            };
        }

        /// <summary>
        /// The list order is the order shown in the menu.
        /// </summary>
        private List<ActionControlDescription> GenerateSingleEntryContextMenu()
        {
            return new List<ActionControlDescription>
            {
                CreateCompareWithPrevious(),
                CreateCompareWithLocal(),
                CreateCompareWithLatest()
            };
        }

        /// <summary>
        /// Sends a request to update the shown set of changes, if the last request is completed.
        /// If this is not the case, it will stage this request to be sent after the current one.
        /// </summary>
        private async Task GetChangesAsync(UpdateChangesArgs args)
        {
            // Only one Diff call runs at a time. A call that arrives meanwhile replaces any
            // earlier pending args and returns at once: if the user selects A, then B, then C
            // while A is loading, B is never fetched.
            if (_isUpdatingChangesAsync)
            {
                _pendingUpdateChangesArgs = args;
                return;
            }

            // Cleared first so the view shows no stale changes while the diff runs.
            Changes = null;
            OnPropertyChanged(nameof(Changes));
            _isUpdatingChangesAsync = true;

            IReadOnlyCollection<IChange> requestResult = null;

            try
            {
                // The newer revision (To) is passed first, then the older one (From).
                requestResult = await _revisionDiffService.Diff(args.To, args.From);
            }
            catch (Exception e)
            {
                // Failures are only traced. requestResult stays null, and null is stored on the
                // entry, so selecting that entry again retries the request.
                e.Trace(nameof(GetChangesAsync));
            }
            finally
            {
                // Reset in finally so that a throwing diff cannot leave the view model refusing
                // every later request.
                _isUpdatingChangesAsync = false;
            }

            // Runs before the pending check so that a single-entry result is cached even when it
            // is no longer the one on display.
            SetItemChanges(args, requestResult);

            if (_pendingUpdateChangesArgs != null)
            {
                var nextArgs = _pendingUpdateChangesArgs;
                _pendingUpdateChangesArgs = null;
                // Replayed through UpdateChangesTask, which uses nextArgs only for a multiple
                // selection; for a single selection it rebuilds the request from the current
                // SelectedItem or uses that entry's cached changes.
                await UpdateChangesTask(nextArgs);
            }
            else if (SelectedItems.Count > 1) // No more pending requests.
            {
                // Range results are not cached on any entry, so they are published only here, and
                // only when no newer request is waiting.
                Changes = requestResult;
            }
        }

        private string ResolveFileToCompare(ShowChangesCommandArgs args)
        {
            // An explicit path wins. Otherwise RootPath is used only when it is a file, and a null
            // result disables the command.
            return args?.Path ?? (HasFileRoot ? RootPath : null);
        }

        private (RevisionInfo fromVersion, RevisionInfo toVersion) ResolveRevisions(ShowChangesCommandArgs args)
        {
            var comparison = args.Comparison;

            // Two or more selected entries always compare the selection range, whichever menu item
            // produced the args.
            if (this.SelectedItems.Count > 1)
            {
                comparison = ComparisonType.CompareMultipleSelection;
            }

            var fileToCompare = ResolveFileToCompare(args);

            switch (comparison)
            {
                case ComparisonType.CompareWithPrevious:
                    // The selected revision against its parent, which shows what that commit
                    // changed.
                    return (
                        new RevisionInfo(fileToCompare, this.SelectedItem.Model.Revision) { Description = Resources.DiffSelected },
                        new RevisionInfo(fileToCompare, this.SelectedItem.Model.ParentRevision) { Description = Resources.DiffPrevious });

                case ComparisonType.CompareWithLatest:
                    // The first entry of Items, labelled as latest, against the selected entry.
                    return (
                        new RevisionInfo(fileToCompare, this.Items.First().Model.Revision) { Description = Resources.DiffLatest },
                        new RevisionInfo(fileToCompare, this.SelectedItem.Model.Revision) { Description = Resources.DiffSelected });

                case ComparisonType.CompareWithLocal:
                    // The local revision, labelled with the shared Diff_Local text, against the
                    // selected entry.
                    return (
                        new RevisionInfo(fileToCompare, Revision.Local) { Description = App.Desktop.LocalizationResources.strings.Diff_Local },
                        new RevisionInfo(fileToCompare, this.SelectedItem.Model.Revision) { Description = Resources.DiffSelected });

                case ComparisonType.CompareMultipleSelection:

                    // SelectedItems is sorted newest first, so First is labelled newer and Last
                    // older. With three entries selected, the middle one is ignored.
                    return (
                        new RevisionInfo(fileToCompare, this.SelectedItems.First().Model.Revision) { Description = Resources.DiffNewer },
                        new RevisionInfo(fileToCompare, this.SelectedItems.Last().Model.Revision) { Description = Resources.DiffOlder });

                default:
                    // Any other value yields two nulls, which are still passed on to ShowChanges.
                    return (null, null);
            }
        }

        private void SetItemChanges(UpdateChangesArgs args, IReadOnlyCollection<IChange> requestResult)
        {
            // Only single-entry requests carry ItemToUpdate; GetChangesAsync publishes range
            // results itself.
            if (args.ItemToUpdate != null)
            {
                args.ItemToUpdate.Changes = requestResult;

                // The entry may have been deselected while the diff ran; in that case its changes
                // are cached but not shown.
                if (args.ItemToUpdate == SelectedItem)
                { 
                    Changes = requestResult; 
                }
            }
        }

        private bool ShowChangesCanExecute(ShowChangesCommandArgs args)
        {
            if (args == null)
                return false;

            // False when SetItems has not run or was given no entries.
            if (!(Items?.Count() > 0))
                return false;

            // Comparing the first entry with the latest would compare it with itself.
            if (args?.Comparison == ComparisonType.CompareWithLatest && SelectedItem == Items.First())
                return false;

            if (args?.Comparison == ComparisonType.CompareMultipleSelection && !(SelectedItems?.Count() > 1))
                return false;

            // A file to diff is required, so a folder root with no explicit Path keeps every
            // comparison disabled.
            return ResolveFileToCompare(args) != null && SelectedItem != null;
        }

        private async Task ShowChangesExecute(ShowChangesCommandArgs args)
        {
            var (fromVersion, toVersion) = ResolveRevisions(args);

            /* SHOW VISUAL DIFF FOR FROM AND TO VERSIONS */
            await _showChangesUiService.ShowChanges(fromVersion, toVersion);
        }

        private void Update()
        {
            // Menu first, then details, then changes; only the last is asynchronous, so the first
            // two finish before any diff request starts.
            UpdateMenu();
            UpdateDetails();
            UpdateChanges();
        }

        private async void UpdateChanges(UpdateChangesArgs args = null)
        {
            var task = UpdateChangesTask(args);
            // Set before awaiting so that the property refers to the newest call even while older
            // ones are still running.
            CurrentUpdateChangesTask = task;
            await task;
        }

        private async Task UpdateChangesTask(UpdateChangesArgs args = null)
        {
            if (SelectedItems.Count > 1)
            {
                // A replayed pending request brings its own args; a fresh one spans from the
                // oldest (From) to the newest (To) selected entry.
                if (args == null)
                {
                    args = new UpdateChangesArgs
                    {
                        To = SelectedItems.First().Model.Revision,
                        From = SelectedItems.Last().Model.Revision
                    };
                }

                await GetChangesAsync(args);
            }
            else if (SelectedItem != null)
            {
                // Cached changes, whether from the model or from an earlier diff, avoid a new
                // request.
                if (SelectedItem.Changes == null)
                {
                    args = new UpdateChangesArgs
                    {
                        To = SelectedItem.Model.Revision,
                        From = SelectedItem.Model.ParentRevision,
                        ItemToUpdate = SelectedItem
                    };
                    await GetChangesAsync(args);
                }
                else
                {
                    Changes = SelectedItem?.Changes;
                }
            }
            else
            {
                Changes = null;
            }

            // Raised on every path, including the one where GetChangesAsync parked the request and
            // returned early.
            OnPropertyChanged(nameof(Changes));
        }

        private void UpdateDetails()
        {
            // Depends on SelectedItem rather than SelectedItems, so a multiple selection without a
            // SelectedItem still shows the no-entry text.
            if (SelectedItem == null)
            {
                Details = Resources.HistoryNoEntrySelected;
                return;
            }

            if (SelectedItems.Count < 2)
            {
                UpdateSingleItemSelected();
                return;
            }

            UpdateMultipleItemsSelected();
        }

        private void UpdateMenu()
        {
            OnPropertyChanged(nameof(HistoryEntryMenuItems));
        }

        private void UpdateMultipleItemsSelected()
        {
            var startItem = SelectedItems.First();
            var endItem = SelectedItems.Last();

            var detailsText = new System.Text.StringBuilder();
            detailsText.AppendLine(Resources.HistoryDetailsMultipleEntries);
            // The range is written oldest first, then newest, using the short revisions of at most
            // 8 characters.
            detailsText.AppendLine(string.Format(Resources.HistoryDetailsRevisionRange, endItem.ShortRevision, startItem.ShortRevision));

            Details = detailsText.ToString();
        }

        private void UpdateSingleItemSelected()
        {
            HistoryItemViewModel item = SelectedItem;
            System.Text.StringBuilder detailsText = new System.Text.StringBuilder();
            detailsText.AppendLine(string.Format(Resources.HistoryDetailsAuthor, item.Author));
            detailsText.AppendLine(string.Format(Resources.HistoryDetailsDate, item.DisplayDate));
            // The full revision value here, unlike the short form used in the range text.
            detailsText.AppendLine(string.Format(Resources.HistoryDetailsRevision, item.Model.Revision.Value));
            detailsText.AppendLine();
            detailsText.AppendLine(item.CommitMessage);

            Details = detailsText.ToString();
        }

        public class ShowChangesCommandArgs
        {
            public ComparisonType Comparison { get; set; }
            /// <summary>
            /// When set, overrides RootPath as the file to compare.
            /// </summary>
            public string Path { get; set; }
            public string OriginalPath { get; set; }
        }

        public enum ComparisonType
        {
            CompareWithPrevious,
            CompareWithLocal,
            CompareWithLatest,
            CompareMultipleSelection
        }

        private class UpdateChangesArgs
        {
            public Revision From { get; set; }

            public HistoryItemViewModel ItemToUpdate { get; set; }

            /// <summary>
            /// The newer revision; it is passed to Diff before From.
            /// </summary>
            public Revision To { get; set; }
        }
    }
}
