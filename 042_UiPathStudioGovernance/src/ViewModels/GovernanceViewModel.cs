/*
 * Backs the governance part of the UI: it shows the active policy's name and source, opens the
 * help page, and runs two generate commands that ask for a save path and pass it to the governance
 * generator. Display text is rebuilt on the dispatcher whenever the governance service raises
 * StateChanged, and the robotics-ops flag follows ModernPolicyGenerateChanged the same way. Each
 * generate command remembers its own last chosen path and wraps failures in RecoverableException.
 */
using System;
using System.Threading.Tasks;
using UiPath.Shared.Configuration;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Governance.LocalizationResources;
using UiPath.Studio.Governance.Models;
using UiPath.Studio.Governance.Services;
using System.Collections.Generic;
using UiPath.Studio.App.URL;

namespace UiPath.Studio.Governance.ViewModels
{
    public class GovernanceViewModel : NotifyPropertyChangedImpl, IGovernanceViewModel
    {
        private const string GovernanceFileExtension = ".config";
        private const string RoboticsOpsGovernanceFileExtension = ".zip";

        private readonly IGovernanceService _governanceService;
        private readonly IUrlService _urlService;
        private readonly IDialogService _dialogService;
        private readonly IDispatcherService _dispatcherService;

        /// <summary>
        /// Save dialog filter for classic governance files, which use the .config extension.
        /// </summary>
        private readonly IReadOnlyCollection<PersistenceOptions> _governanceFileOptions = new[]
        {
            new PersistenceOptions
            {
                FileDescription = strings.GenerateGovernanceCommand_GovernanceFilesDescription,
                Filters = new[] { GovernanceFileExtension }
            }
        };

        /// <summary>
        /// Same description as the classic options but filtered to .zip, used for robotics-ops
        /// policy output.
        /// </summary>
        private readonly IReadOnlyCollection<PersistenceOptions> _roboticsOpsGovernanceFileOptions = new[]
        {
            new PersistenceOptions
            {
                FileDescription = strings.GenerateGovernanceCommand_GovernanceFilesDescription,
                Filters = new[] { RoboticsOpsGovernanceFileExtension }
            }
        };

        private string _governanceName;
        private string _governanceTooltip;
        private bool _isModernGovernanceGeneationEnabled;
        /// <summary>
        /// Seed the save dialogs from user configuration; after each confirmed choice the chosen
        /// path replaces them for the rest of this instance's life.
        /// </summary>
        private string _lastSelectedGovernanceFile = UserConfiguration.LocalGovernanceOutputFilePath;
        private string _lastSelectedRoboticsOpsGovernanceFile = UserConfiguration.LocalRoboticsOpsGovernanceOutputFilePath;

        public GovernanceViewModel(
            IGovernanceService governanceService,
            IGovernanceGenerator governanceGenerator,
            ICommandFactory commandFactory,
            IUrlService urlService,
            IDialogService dialogService,
            IDispatcherService dispatcherService)
        {
            _governanceService = governanceService;
            _urlService = urlService;
            _dialogService = dialogService;
            _dispatcherService = dispatcherService;

            OpenGovernanceHelpCommand = commandFactory.CreateCommand(OpenGovernanceHelp);
            GenerateGovernanceCommand = commandFactory.CreateTaskCommand(async () =>
            {
                await GenerateGovernanceAsync(governanceGenerator);
            })
                .WithAnalytics("GenerateGovernance");

            GenerateRoboticOpsPolicyCommand = commandFactory.CreateTaskCommand(async () =>
            {
                await GenerateRoboticOpsPolicyAsync(governanceGenerator);
            })
                .WithAnalytics("GenerateGovernance");

            // Runs after the commands are assigned because the queued update calls
            // GenerateGovernanceCommand.RaiseCanExecuteChanged; the handlers attached next repeat
            // the same refresh on later changes.
            Update();
            governanceService.StateChanged += (s, e) => Update();
            governanceService.ModernPolicyGenerateChanged += (_, e) =>
            {
                UpdateModernPolicyGenerateChanged(e);
            };
        }

        public string GovernanceName
        {
            get => _governanceName;
            private set => SetIfChanged(value, ref _governanceName);
        }

        public string GovernanceTooltip
        {
            get => _governanceTooltip;
            private set => SetIfChanged(value, ref _governanceTooltip);
        }

        /// <summary>
        /// Backed by the modern generation field; only ModernPolicyGenerateChanged sets it, so it
        /// starts false.
        /// </summary>
        public bool IsRoboticsOpsEnabled
        {
            get => _isModernGovernanceGeneationEnabled;
            private set => SetIfChanged(value, ref _isModernGovernanceGeneationEnabled);
        }

        public string GenerateGovernanceCommandToolTip => strings.GenerateGovernanceCommand_ToolTip;

        public string GenerateRoboticOpsPolicyCommandToolTip => strings.GenerateRoboticOpsPolicyCommand_ToolTip;

        public Command OpenGovernanceHelpCommand { get; }

        public TaskCommand GenerateGovernanceCommand { get; }

        public TaskCommand GenerateRoboticOpsPolicyCommand { get; }

        private void UpdateModernPolicyGenerateChanged(bool value)
        {
            // Set through the dispatcher so bound controls see the change on the dispatcher's
            // thread.
            _dispatcherService.BeginInvoke(() =>
            {
                IsRoboticsOpsEnabled = value;
            });
        }

        private void Update()
        {
            // The name is computed first because the tooltip embeds it; the tooltip uses <b>
            // markup and a line break between policy name and config source. Only
            // GenerateGovernanceCommand is asked to re-query CanExecute.
            _dispatcherService.BeginInvoke(() =>
            {
                GovernanceName = GetGovernanceName();
                GovernanceTooltip = $"<b>{strings.Governance_PolicyName}</b> {GovernanceName}"
                    + $"{Environment.NewLine}<b>{strings.Governance_ConfigSource}</b> {GetGovernanceSource()}";

                GenerateGovernanceCommand.RaiseCanExecuteChanged();
            });
        }

        /// <summary>
        /// Maps each state to source text; Error and CacheFallbackActivated put the service's
        /// Source into their messages, and an unlisted state throws NotImplementedException inside
        /// the dispatched update.
        /// </summary>
        private string GetGovernanceSource()
            => _governanceService.State switch
            {
                GovernanceState.Unavailable => strings.Governance_NotAvailable,
                GovernanceState.Error => string.Format(strings.Governance_FailedToLoadNoCache, _governanceService.Source),
                GovernanceState.CacheFallbackActivated => string.Format(strings.Governance_FailedToLoad, _governanceService.Source),
                GovernanceState.CacheLoaded => strings.Governance_Cache,
                GovernanceState.SameLoaded or GovernanceState.NewLoaded => _governanceService.Source,
                _ => throw new NotImplementedException()
            };

        private string GetGovernanceName()
        {
            // A blank or missing policy name falls back to the default, e.g. an Info whose Name is
            // only spaces shows Governance_DefaultName.
            var name = string.IsNullOrWhiteSpace(_governanceService.Info?.Name) ? strings.Governance_DefaultName : _governanceService.Info?.Name;
            // Cached states wrap the name in the cached-source format; Unavailable and Error
            // ignore the name entirely.
            return _governanceService.State switch
            {
                GovernanceState.Unavailable => strings.Governance_None,
                GovernanceState.Error => strings.Governance_Error,
                GovernanceState.CacheLoaded or GovernanceState.CacheFallbackActivated => string.Format(strings.Governance_CachedSource, name),
                GovernanceState.SameLoaded or GovernanceState.NewLoaded => name,
                _ => throw new NotImplementedException()
            };
        }

        private void OpenGovernanceHelp()
        {
            _urlService.OpenDocumentation(UrlDefinitions.GovernanceHelpUrlFormat);
        }

        private async Task GenerateGovernanceAsync(IGovernanceGenerator governanceGenerator)
        {
            try
            {
                PersistenceOptions _;
                // Only an explicit true from the dialog proceeds; false or null means cancelled,
                // and nothing is generated or remembered.
                if (_dialogService.ShowSaveDialog(
                        strings.GenerateGovernanceCommand_SelectFileTitle,
                        _governanceFileOptions,
                        out _,
                        out var savePath,
                        _lastSelectedGovernanceFile) == true)
                {
                    // The path is remembered before generation, so a failed generation still
                    // reopens the dialog at that path next time.
                    _lastSelectedGovernanceFile = savePath;
                    await governanceGenerator.GenerateAsync(savePath);
                }
            }
            catch (Exception ex)
            {
                // Any failure, from the dialog or the generator, is rethrown as
                // RecoverableException with the generate error text and the original as inner
                // exception.
                throw new RecoverableException(strings.GenerateGovernanceCommand_Error, exception: ex);
            }
        }

        private async Task GenerateRoboticOpsPolicyAsync(IGovernanceGenerator governanceGenerator)
        {
            try
            {
                PersistenceOptions _;
                if (_dialogService.ShowSaveDialog(
                        strings.GenerateGovernanceCommand_SelectFileTitle,
                        _roboticsOpsGovernanceFileOptions,
                        out _,
                        out var savePath,
                        _lastSelectedRoboticsOpsGovernanceFile) == true)
                {
                    _lastSelectedRoboticsOpsGovernanceFile = savePath;
                    // Same flow as GenerateGovernanceAsync but with the .zip options, its own
                    // remembered path and the robotics-ops generator call.
                    await governanceGenerator.GenerateRoboticOpsAsync(savePath);
                }
            }
            catch (Exception ex)
            {
                throw new RecoverableException(strings.GenerateGovernanceCommand_Error, exception: ex);
            }
        }
    }
}
