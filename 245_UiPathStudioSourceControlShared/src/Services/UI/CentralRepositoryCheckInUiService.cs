/*
 * Runs the base check-in flow and handles a ProjectOutOfDateException by handing it to the
 * item-exists wizard. If the wizard fetches the latest version, the check-in is ended with a
 * NoChangesException. Otherwise the original exception is rethrown unchanged, so callers can tell
 * a refreshed project from a refused update.
 */
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    public class CentralRepositoryCheckInUiService<TSourceControl> : BaseCheckInUiService<TSourceControl, IDialogCheckInArgsFactory>
        where TSourceControl : ISourceControlProvider
    {
        private readonly IItemExistsErrorWizard _itemExistsErrorWizard;

        public CentralRepositoryCheckInUiService(TSourceControl sourceControl, 
        IDialogCheckInArgsFactory checkInArgsFactory, 
        IBusyService busyService, 
        ICommandFactory commandFactory, 
        IRelatedChangesService relatedChangesService,
        IUnversionedFilesService unversionedFilesService,
        IControlDescriptionFactory controlDescriptionFactory,
        IOutputLoggerService outputLoggerService,
        IItemExistsErrorWizard itemExistsErrorWizard) : base(sourceControl,checkInArgsFactory,busyService,commandFactory,relatedChangesService,unversionedFilesService,controlDescriptionFactory,outputLoggerService)
        {
            _itemExistsErrorWizard = itemExistsErrorWizard;
        }

        public override async Task CheckInAsync(ICheckInCommandArgs args)
        {
            try
            {
                await base.CheckInAsync(args);
            }
            catch (ProjectOutOfDateException ex)
            {
                // The wizard asks the user and returns true only after it has run get latest on
                // the provider's working folder.
                var shouldGetLatest = await _itemExistsErrorWizard.Handle(SourceControl, ex);
                if (shouldGetLatest)
                {
                    // The project was just refreshed, so this check-in is turned into a no-changes
                    // result instead of an out-of-date error.
                    throw new NoChangesException();
                }
                
                // The user declined the update, so the original exception is rethrown with its
                // stack trace.
                throw;
            }
        }
    }
}
