/*
 * Extends ICommand with a switch for read-only workflows and a way to raise CanExecuteChanged on
 * demand.
 */
using System.Windows.Input;

namespace UiPath.Shared.Activities.Design.Controls
{
    internal interface IModelItemCommand : ICommand
    {
        bool CanExecuteOnReadOnlyWorkflow { get; set; }

        void RaiseCanExecuteChanged();
    }
}
