using System.Windows.Input;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// A studio command, as the contracts hand it out (menu entries, buttons, managers' commands).
    /// </summary>
    public interface ICommandBase : ICommand
    {
        void RaiseCanExecuteChanged();
    }
}
