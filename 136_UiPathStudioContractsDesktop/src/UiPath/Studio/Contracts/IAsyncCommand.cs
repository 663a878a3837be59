using System.Threading.Tasks;
using System.Windows.Input;

namespace UiPath.Studio.Contracts
{
    /// <summary>A command with a parameter of type T whose work is awaited.</summary>
    public interface IAsyncCommand<T> : ICommand
    {
        bool CanExecute(T parameter);

        Task ExecuteAsync(T parameter);
    }
}
