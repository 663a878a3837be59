using System;

namespace UiPath.Studio.Contracts.MVVM.Commands
{
    /// <summary>A command ran, with this parameter.</summary>
    public class CommandExecutedEventArgs : EventArgs
    {
        public CommandExecutedEventArgs(object parameter)
        {
            Parameter = parameter;
        }

        public object Parameter { get; }
    }
}
