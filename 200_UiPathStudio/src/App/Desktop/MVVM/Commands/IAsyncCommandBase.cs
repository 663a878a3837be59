using System.Threading.Tasks;
using System.Windows.Input;

namespace UiPath.Studio.App.Desktop.MVVM.Commands
{
    /// <summary>
    /// A command whose work is a task that the caller can await.
    /// </summary>
    public interface IAsyncCommandBase : ICommand, UiPath.Studio.Contracts.ICommandBase, UiPath.Studio.Contracts.IAsyncCommand
    {
        bool CanExecute();

        Task ExecuteAsync();
    }
}
