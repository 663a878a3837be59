using System.Threading.Tasks;
using System.Windows.Input;

using UiPath.MobileAutomation.Models;

namespace UiPath.MobileAutomation.DesignTime.Contracts
{
    /// <summary>
    /// Async command interface that permits combining the ICommand interface with a Task interface.
    /// </summary>
    /// <remarks>
    /// Useful when implementing support for async/await tasks triggered from the View layer.
    /// </remarks>
    public interface IAsyncCommand : ICommand
    {
        /// <summary>
        /// Asynchronous version of the ICommand.Execute method.
        /// </summary>
        Task ExecuteAsync();

        /// <summary>
        /// Returns whether the command execution matches a certain criteria.
        /// </summary>
        bool CanExecute();
    }

    /// <summary>
    /// Async command interface that permits combining the ICommand interface with a Task interface.
    /// </summary>
    /// <remarks>
    /// Useful when implementing support for async/await tasks triggered from the View layer.
    /// Same as IAsyncCommand, but with a T parameter support.
    /// </remarks>
    public interface IAsyncCommand<T> : ICommand
    {
        /// <summary>
        /// Asynchronous version of the ICommand.Execute method.
        /// </summary>
        /// <param name="parameter">The parameter value for the asynchronous execution.</param>
        Task ExecuteAsync(T parameter);

        /// <summary>
        /// Returns whether the command execution matches a certain criteria. 
        /// If the method returns false, the source control will be disabled.
        /// </summary>
        /// <param name="parameter">The parameter value for the execution criteria checking.</param>
        bool CanExecute(T parameter);
    }
}
