using System;

namespace UiPath.Studio.App.Desktop.MVVM.Commands
{
    public class Command : CommandBase
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public Command(Action execute, Func<bool> canExecute = null, Action<string> trackAction = null)
            : base(trackAction)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;

        public override void Execute(object parameter)
        {
            if (!OnExecuting(parameter))
            {
                return;
            }

            TrackExecution();
            _execute();
            OnExecuted(parameter);
        }
    }

    public class Command<T> : CommandBase
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public Command(Action<T> execute, Func<T, bool> canExecute = null, Action<string> trackAction = null)
            : base(trackAction)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(T parameter) => _canExecute?.Invoke(parameter) ?? true;

        public void Execute(T parameter)
        {
            TrackExecution();
            _execute(parameter);
        }

        public override bool CanExecute(object parameter) => CanExecute(ToParameter<T>(parameter));

        public override void Execute(object parameter)
        {
            if (OnExecuting(parameter))
            {
                Execute(ToParameter<T>(parameter));
                OnExecuted(parameter);
            }
        }
    }
}
