/*
 * Checks in automatically when an edit access ends, using the access description as the commit
 * message. It does nothing for non-edit access, for sync operations, or when there are no edits.
 * It also does nothing if the check-in command is not a task command or refuses to run.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    public class CheckInOnEndAccessService : ICheckInOnEndAccess
    {
        private readonly ICheckInUiService<IDialogCheckInArgsFactory> _checkInUiService;

        public CheckInOnEndAccessService(ICheckInUiService<IDialogCheckInArgsFactory> checkInUiService)
        {
            _checkInUiService = checkInUiService;
        }

        public async Task ExecuteAsync(IEndAccessArgs args, SourceControlOperationContext context, Func<Task<bool>> hasEdits)
        {
            if (args == null)
            {
                throw new ArgumentNullException(nameof(args));
            }
            
            // Only edit access can leave changes behind, so read access ends with no check-in.
            if (args.AccessMode != AccessMode.Edit)
            {
                return;
            }

            if (context.IsSync())
            {
                return;
            }

            // The edit check is a caller-supplied callback. It runs last, only after the cheaper
            // mode and context checks have passed.
            if (!await hasEdits())
            {
                return;
            }

            var commandProperties = new CheckInCommandArgs { CommitMessage = args.Description };
            // CreateCheckInControl returns a description, and only a TaskCommand can be awaited
            // with typed args. Any other command kind is skipped silently.
            if (!(_checkInUiService.CreateCheckInControl(commandProperties).Command is TaskCommand<ICheckInCommandArgs> command))
            {
                return;
            }

            if (command.CanExecute(commandProperties))
            {
                await command.ExecuteAsync(commandProperties);
            }

        }
    }
}
