/*
 * Drives the check-in dialog that runs before publish. It first opens edit access on the
 * provider's working folder. It then runs the check-in command with flags that turn "no changes"
 * and "cancel" into exceptions rather than silent null results. Callers such as the publish
 * validation step rely on those exceptions to decide the outcome.
 */
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
	public class DefaultCheckInOnPublishBehavior<TSourceControl> : ICheckInOnPublishBehavior 
        where TSourceControl : ISourceControlProvider, IEditItemAccess
    {
        private readonly ICheckInUiService<IDialogCheckInArgsFactory> _checkinUiService;
        private readonly IFileSystem _fileSystem;
        private readonly TSourceControl _sourceControl;
        private readonly IProjectService _projectService;

        public DefaultCheckInOnPublishBehavior(ICheckInUiService<IDialogCheckInArgsFactory> checkinUiService, TSourceControl sourceControl, 
            IProjectService projectService, IFileSystem fileSystem)
        {
            _checkinUiService = checkinUiService;
            _sourceControl = sourceControl;
            _projectService = projectService;
            _fileSystem = fileSystem;
        }

        public async Task ShowCheckInDialog(string title)
        {
            var checkInCommand = _checkinUiService.CreateCheckInControl();
            // Edit access on the whole working folder is begun before the dialog, using a
            // directory info built through the injected file system.
            await _sourceControl.BeginEditItemAsync(new BeginAccessArgs(_fileSystem.DirectoryInfo.FromDirectoryName(_sourceControl.WorkingFolder), AccessMode.Edit));
            ProjectItemsEventArgs commitArgs = null;
            // The handler keeps the most recent project operation whose type is Commit and ignores
            // every other event type.
            _projectService.OperationExecuted += (sender, e) =>
            {
                if (!(e is ProjectItemsEventArgs args) || args.OperationType != OperationType.Commit)
                {
                    return;
                }

                commitArgs = args;
            };
            // With these flags, the args factory throws NoChangesException when nothing changed
            // and OperationCanceledException when the dialog is not confirmed.
            // SurpressFeedbackOnNoChanges keeps the no-changes message box from showing.
            checkInCommand.CommandParameter = new CheckInCommandArgs { Title = title, SurpressFeedbackOnNoChanges = true, ThrowOnNoChanges = true, ThrowOnCancel = true };
            await checkInCommand.Command.ExecuteAsync(checkInCommand.CommandParameter);
        }
    }
}
