using System.ComponentModel;

namespace UiPath.Studio.Contracts.MVVM.Commands
{
    /// <summary>
    /// Raised before a command runs; setting Cancel stops it.
    /// </summary>
    public class CommandCanceledEventArgs : CancelEventArgs
    {
        public CommandCanceledEventArgs(object parameter)
        {
            Parameter = parameter;
        }

        public object Parameter { get; }
    }
}
