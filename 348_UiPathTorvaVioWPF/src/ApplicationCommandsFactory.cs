/*
 * Builds RelayCommand instances for dialog buttons that either block a save behind an error check
 * or ask for confirmation before discarding unsaved changes. Each command expects its execution
 * parameter to be a DialogContext, from which it takes the owner window for any message and, for
 * the dirty check, the yes and no callbacks.
 */
using JetBrains.Annotations;
using System;
using System.Threading.Tasks;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF.Dialog;

namespace UiPath.TorvaVio.WPF
{
    internal class ApplicationCommandsFactory
    {
        private readonly IDialogService _dialogService;

        public ApplicationCommandsFactory(IDialogService dialogService)
        {
            Check.NotNull(dialogService, nameof(dialogService));

            _dialogService = dialogService;
        }

        /// <summary>
        /// Wraps a synchronous save in an already completed task so both overloads share one
        /// command body.
        /// </summary>
        public RelayCommand CreateErrorCheckingSaveCommand([NotNull] Func<bool> errorCheck, [NotNull]Action saveAction, [NotNull] string error)
        {
            return CreateErrorCheckingSaveCommand(errorCheck, () =>
            {
                saveAction();
                return Task.CompletedTask;
            }, error);
        }
        
        public RelayCommand CreateErrorCheckingSaveCommand([NotNull] Func<bool> errorCheck, [NotNull]Func<Task> saveAction, [NotNull] string error)
        {
            // The async lambda binds to the task-returning RelayCommand constructor, so the
            // command stays marked as executing until the save task finishes.
            return new RelayCommand(
                async obj =>
                {
                    var dialogContext = (DialogContext)obj;
                    // A true result means there is an error: the message is shown and the save is
                    // skipped.
                    if (errorCheck())
                    {
                        _dialogService.ShowMessage(error, dialogContext.Owner);
                    }
                    else
                    {
                        await saveAction();
                    }
                }
            );
        }

        public RelayCommand CreateDirtyCheckCommand([NotNull] Func<bool> isDirty, [NotNull] string confirmMessage, [NotNull] string confirmTitle)
        {
            Check.NotNull(isDirty, nameof(isDirty));
            Check.NotNull(confirmMessage, nameof(confirmMessage));
            Check.NotNull(confirmTitle, nameof(confirmTitle));

            return new RelayCommand(obj =>
            {
                var dialogContext = (DialogContext)obj;

                // With unsaved changes the user decides through the yes/no dialog; otherwise the
                // yes action runs straight away, as if confirmed.
                if (isDirty())
                {
                    _dialogService.ShowYesNo(confirmTitle, confirmMessage, dialogContext.ActionContext.YesAction, dialogContext.ActionContext.NoAction, dialogContext.Owner);
                    return;
                }
                dialogContext.ActionContext.YesAction();
            });
        }
    }
}
