using System.Windows.Input;

namespace UiPath.Shared.Activities.Design.Controls
{
    /// <summary>
    /// Replaces the ExecuteCommand with the Studio specific implementation of the ICommand
    /// </summary>
    internal interface IModelItemCommand : ICommand
    {
        /// <summary>
        /// Indicates whether the <see cref="ICommand"/> can be executed when the workflow is opened as read only. Default it has been set to false with respect to default value of <see cref="ICommand"/> has false
        /// </summary>
        bool CanExecuteOnReadOnlyWorkflow { get; set; }

        /// <summary>
        /// Call this when the conditions change, including read-only state, so that bound controls
        /// query CanExecute again.
        /// </summary>
        void RaiseCanExecuteChanged();
    }
}
