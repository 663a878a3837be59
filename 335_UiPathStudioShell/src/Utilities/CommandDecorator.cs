using System;
using System.Windows.Input;

namespace UiPath.Studio.Shell.Utilities
{
    /// <summary>
    /// A command bound to one parameter: it runs the inner command with that parameter, and two
    /// decorators of the same command and parameter are equal, so it serves as the key under which
    /// such a command's shortcuts are registered.
    /// </summary>
    public sealed class CommandDecorator : ICommand
    {
        public CommandDecorator(ICommand command, object commandParameter)
        {
            Command = command;
            CommandParameter = commandParameter;
        }

        public ICommand Command { get; }

        public object CommandParameter { get; }

        public event EventHandler CanExecuteChanged
        {
            add => Command.CanExecuteChanged += value;
            remove => Command.CanExecuteChanged -= value;
        }

        public bool CanExecute(object parameter) => Command.CanExecute(CommandParameter);

        public void Execute(object parameter) => Command.Execute(CommandParameter);

        public override bool Equals(object obj)
            => obj is CommandDecorator other && Equals(Command, other.Command) && Equals(CommandParameter, other.CommandParameter);

        public override int GetHashCode() => (Command?.GetHashCode() ?? 0) * 397 ^ (CommandParameter?.GetHashCode() ?? 0);
    }
}
