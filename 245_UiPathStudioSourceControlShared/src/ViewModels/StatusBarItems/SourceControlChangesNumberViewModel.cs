/*
 * Status bar button that shows how many pending source control changes and unversioned files
 * exist, and opens check-in when clicked. Project refresh and badge events only set a flag. A
 * dispatcher timer polls every three seconds and runs the count only when that flag is set and the
 * provider is not busy. Registration runs one count at once and then starts the timer.
 * Unregistration stops the timer, unsubscribes and resets the label to 0.
 */
using System;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.StatusBar.ViewModels;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Wrappers;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using System.IO.Abstractions;

namespace UiPath.Studio.SourceControl.Shared.ViewModels.StatusBarItems
{
    public class SourceControlChangesNumberViewModel<TSourceControl> : StatusBarButtonViewModel, ISourceControlStatusBarItemViewModel where TSourceControl : ISourceControlProvider
    {
        protected readonly ICommandFactory _commandFactory;
        protected readonly IDispatcherService _dispatcherService;
        protected readonly IProjectUIService _projectUiService;
        protected readonly IResourceIconsService _resourceIconsService;
        protected readonly TSourceControl _sourceControlProvider;
        private readonly ICheckInUiService<IDialogCheckInArgsFactory> _checkInUiService;
        private readonly IDispatcherTimer _dispatcherTimer;
        private readonly IUnversionedFilesService _unversionedFilesService;
        /// <summary>
        /// Read when each tick ends to decide whether the timer restarts, so unregistering during a
        /// running count stops the polling.
        /// </summary>
        private bool _isRegistered;
        /// <summary>
        /// Set by project events and consumed by the timer, so several events within one interval
        /// lead to a single count.
        /// </summary>
        private bool _shouldCheckForChanges;
        internal readonly TimeSpan UpdateInterval = TimeSpan.FromSeconds(3);

        public SourceControlChangesNumberViewModel(TSourceControl sourceControlProvider,
                                                   IResourceIconsService resourceIconsService,
                                                   IDispatcherService dispatcherService,
                                                   IProjectUIService projectUIService,
                                                   ICheckInUiService<IDialogCheckInArgsFactory> checkInUiService,
                                                   ICommandFactory commandFactory,
                                                   Func<IDispatcherTimer> dispatcherTimerFactory,
                                                   IUnversionedFilesService unversionedFilesService)
        {
            _sourceControlProvider = sourceControlProvider;
            _resourceIconsService = resourceIconsService;
            _dispatcherService = dispatcherService;
            _projectUiService = projectUIService;
            _checkInUiService = checkInUiService;
            _commandFactory = commandFactory;
            // The timer comes from the injected factory and is wired here, but it stays disabled
            // until registration.
            _dispatcherTimer = dispatcherTimerFactory();
            _unversionedFilesService = unversionedFilesService;
            _dispatcherTimer.Interval = UpdateInterval;
            _dispatcherTimer.Tick += OnTimerTick;
        }

        public override async void OnItemRegistered()
        {
            _isRegistered = true;
            IconBrush = _resourceIconsService.GetBrushFromKey("VCS_EditedIcon");
            Command = _checkInUiService.CheckInCommand;
            _projectUiService.RefreshCompleted += ProjectUIService_BadgesUpdated;
            _projectUiService.BadgesUpdated += ProjectUIService_BadgesUpdated;
            // The timer is enabled only after this first count finishes.
            await CheckForChanges();
            _dispatcherTimer.IsEnabled = true;
        }

        public override void OnItemUnregistered()
        {
            _isRegistered = false;
            _dispatcherTimer.IsEnabled = false;
            _shouldCheckForChanges = false;
            _projectUiService.RefreshCompleted -= ProjectUIService_BadgesUpdated;
            _projectUiService.BadgesUpdated -= ProjectUIService_BadgesUpdated;
            ClearContent();
        }

        private async Task CheckForChanges()
        {
            try
            {
                // A null result from either service counts as zero; for example, 4 changes and a
                // null unversioned list show 4.
                var changesCount = (await _sourceControlProvider.GetChangesAsync())?.Count();
                var unversionedFilesCount = (await _unversionedFilesService.GetUnversionedFiles(null))?.Count();
                UpdateChangesCount(changesCount.GetValueOrDefault() + unversionedFilesCount.GetValueOrDefault());
            }
            catch (Exception e)
            {
                // A failed count is traced, and the label keeps its previous value.
                e.Trace();
            }
        }

        private void ClearContent()
        {
            Label = 0.ToString();
            ToolTip = string.Empty;
        }

        private async void OnTimerTick(object sender, EventArgs e)
        {
            // Stopped while the tick runs so a slow count cannot overlap with the next tick.
            _dispatcherTimer.IsEnabled = false;

            try
            {
                // When the provider is busy the flag stays set, so the count is retried on a later
                // tick.
                if (_sourceControlProvider.IsBusy)
                    return;

                if (_shouldCheckForChanges)
                {
                    // Cleared before awaiting, so an event that arrives during the count schedules
                    // another one.
                    _shouldCheckForChanges = false;
                    await CheckForChanges();
                }
            }
            finally
            {
                _dispatcherTimer.IsEnabled = _isRegistered;
            }
        }

        private void ProjectUIService_BadgesUpdated(object sender, EventArgs e)
        {
            _shouldCheckForChanges = true;
        }

        private void UpdateChangesCount(int changesCount)
        {
            Label = changesCount.ToString();
            // Zero gets its own tooltip; any other count is formatted into the standard tooltip
            // text.
            if (changesCount == 0)
            {
                ToolTip = Resources.StatusBarChangesNumber_NoChange_Tooltip;
                return;
            }

            ToolTip = string.Format(Resources.StatusBarChangesNumberButton_Tooltip, changesCount);
        }
    }
}
