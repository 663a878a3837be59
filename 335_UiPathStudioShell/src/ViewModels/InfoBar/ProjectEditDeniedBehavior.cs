/*
 * Shows an info bar when the project service denies editing the project, and closes it once the
 * denied scope becomes editable again. Attach subscribes to the project service, the file system
 * and the explorer's refresh command. The id of the shown message and the denied scope are kept as
 * state that all handlers share. A read of the project file or its design data file, or a refresh,
 * rechecks whether the message can close. When several denials share one action label, their
 * reasons are joined into one message and their actions are merged into one command.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.MVVM.Commands;
using UiPath.Studio.Contracts.FileSystem;
using UiPath.Studio.Contracts.Desktop.Accessibility;

namespace UiPath.Studio.Shell.ViewModels.InfoBar
{
    public sealed class ProjectEditDeniedBehavior
    {
        private readonly IExtendedFileSystem _extendedFileSystem;
        private readonly ICommandFactory _commandFactory;
        private readonly IBusyService _busyService;
        private readonly Func<IInfoBarService> _getInfoBarService;
        private readonly IProjectService _projectService;
        private readonly ProjectExplorerViewModel _viewModel;
        /// <summary>
        /// Holds the id returned by ShowInfoBar for the denial message, and is null when no message
        /// is tracked.
        /// </summary>
        private int? _denyEditMessageId;
        /// <summary>
        /// Holds the scope whose editing was denied; CanEditProject is asked about it to decide
        /// when the message may close.
        /// </summary>
        private EditProjectScopes? _deniedEditProjectScope;

        public ProjectEditDeniedBehavior(
            ProjectExplorerViewModel viewModel,
            Func<IInfoBarService> getInfoBarService,
            IProjectService projectService,
            IExtendedFileSystem extendedFileSystem,
            ICommandFactory commandFactory,
            IBusyService busyService)
        {
            _viewModel = viewModel;
            _getInfoBarService = getInfoBarService;
            _projectService = projectService;
            _extendedFileSystem = extendedFileSystem;
            _commandFactory = commandFactory;
            _busyService = busyService;
        }

        /// <summary>
        /// Handlers are added here and never removed, so this should run once per instance. Closing
        /// the project only clears the tracked state and does not close the info bar.
        /// </summary>
        public void Attach()
        {
            _projectService.ProjectEditDenied += ProjectEditDenied;
            _projectService.ProjectClosed += (s, e) => Reset();
            _extendedFileSystem.OnBeginAccess += ExtendedFileSystemBeginAccess;
            _viewModel.RefreshCommand.Executed += RefreshCommandExecuted;
        }

        private void CheckCloseInfoBar()
        {
            // If nothing is tracked, or another message has replaced ours in the info bar, the
            // stale state is dropped and nothing is closed.
            if (!_denyEditMessageId.HasValue || _denyEditMessageId != _getInfoBarService()?.CurrentInfoBarMessageId)
            {
                Reset();
                return;
            }

            // The message closes only once the denied scope is editable; otherwise the state is
            // kept for the next check.
            if (_deniedEditProjectScope != null && _projectService.CanEditProject(_deniedEditProjectScope.Value))
            {
                _getInfoBarService()?.CloseInfoBar(_denyEditMessageId);
                Reset();
            }
        }

        private void ExtendedFileSystemBeginAccess(object sender, BeginAccessEventArgs e)
        {
            if (_denyEditMessageId == null)
            {
                return;
            }

            var projectFiles = new[]
            {
                _projectService.CurrentProject?.FilePath,
                _projectService.CurrentProject?.DesignDataFilePath
            };

            // Only read access to one of the two project files triggers a recheck; writes and
            // other files are ignored.
            if (e.Result.AccessMode == AccessMode.Read &&
                projectFiles.Contains(e.Item.FullName))
            {
                CheckCloseInfoBar();
            }
        }

        private void ProjectEditDenied(object sender, ProjectEditDeniedEventArgs e)
        {
            var infoBarService = _getInfoBarService();
            // Denials without a reason are ignored. If none remain, no info bar is shown and any
            // earlier tracked state is kept.
            var notAllowedResults = e.Denies.Where(r => !string.IsNullOrEmpty(r.Reason)).ToList();
            if (!notAllowedResults.Any())
            {
                return;
            }
            (string message, ActionControlDescription mergedCommand) = GetCompositeActionInfo(notAllowedResults);
            var readOnlyInfoBarMessage = new InfoBarMessage(message, mergedCommand, true)
            {
                ScreenReaderPriority = ScreenReaderNotificationPriority.Passive
            };

            _deniedEditProjectScope = e.EditProjectScope;
            // The returned id is later compared with the info bar's current id to tell whether
            // this message is still shown.
            _denyEditMessageId = infoBarService.ShowInfoBar(readOnlyInfoBarMessage);
        }

        /// <summary>
        /// A single denial gives its own reason and action. Several denials with differing action
        /// labels fall back to the first one's reason and action. Several denials that share one
        /// label give all reasons joined and a merged button.
        /// </summary>
        private (string message, ActionControlDescription command) GetCompositeActionInfo(
            IReadOnlyCollection<IIsEditingAllowedResult> notAllowedResults)
        {
            var firstResult = notAllowedResults.First();
            var singleActionControl = firstResult.BeginEditControlDescription;
            if (notAllowedResults.Count == 1)
            {
                var compositeReadOnlyMessage = string.Format(LocalizationResources.strings.ReadOnlyMode, firstResult.Reason);
                var compositeCommand = singleActionControl;

                return (compositeReadOnlyMessage, compositeCommand);
            }
            
            //Merge all actions
            var actions = notAllowedResults.Select(r => r.BeginEditControlDescription).ToList();
            // Counts distinct labels: for example, two actions both labeled Check out give 1, so
            // they merge, while Check out and Unlock give 2, so the first action is used alone.
            var labels = actions.DistinctBy(a => a.Label).Count();
            if (labels > 1)
            {
                var compositeReadOnlyMessage = string.Format(LocalizationResources.strings.ReadOnlyMode, firstResult.Reason);
                var compositeCommand = singleActionControl;
                
                return (compositeReadOnlyMessage, compositeCommand);
            }

            var reasons = notAllowedResults.Select(na => na.Reason);
            // This is the culture's list separator plus a space, so reasons A and B become "A, B"
            // in a culture whose separator is a comma.
            var listSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator + " ";
            var compoundReadOnlyMessage = string.Format(LocalizationResources.strings.ReadOnlyMode, string.Join(listSeparator, reasons));
            // The merged button reuses the first action's label and icon, which the label check
            // above shows all actions share.
            var actionDescriptionButtonDescription = new ButtonDescription
            {
                Label = singleActionControl.Label,
                IconBrush = singleActionControl.IconBrush,
                Command = CreateMergedCommand(actions)
            };

            return (compoundReadOnlyMessage, actionDescriptionButtonDescription);
        }

        private TaskCommand CreateMergedCommand(List<ActionControlDescription> actions)
        {
            return _commandFactory.CreateTaskCommand(async () =>
            {
                // The busy scope lasts until every action has finished. Async commands are
                // awaited, so actions run strictly in list order.
                using var _ = _busyService.Begin();
                foreach (var action in actions)
                {
                    if (action.Command is IAsyncCommandBase asyncCommandBase)
                    {
                        await asyncCommandBase.ExecuteAsync(action.CommandParameter);
                    }
                    else
                    {
                        action.Command.Execute(action.CommandParameter);
                    }
                }
            });
        }

        private void RefreshCommandExecuted(object sender, CommandExecutedEventArgs e)
        {
            CheckCloseInfoBar();
        }

        /// <summary>
        /// Clears the tracking only; the info bar itself is left as it is.
        /// </summary>
        private void Reset()
        {
            _denyEditMessageId = null;
            _deniedEditProjectScope = null;
        }
    }
}
