using System;
using System.Windows.Input;

namespace UiPath.Shared.Activities.Design
{
	/// <summary>
	/// A null canExecute means the command can always run. A null execute makes Execute only raise
	/// CanExecuteChanged.
	/// </summary>
	public class Command : ICommand
	{
		private readonly Action _executeAction;
		private readonly Func<bool> _canExecuteFunc;
		private readonly Action<object> _executeWithParameter;
		private readonly Func<object, bool> _canExecuteWithParameter;

		public Command(Action execute, Func<bool> canExecute = null)
		{
			_executeAction = execute;
			_canExecuteFunc = canExecute;
		}

		/// <summary>A command that can always run (taken before the parameter's form for a delegate that fits both).</summary>
		public Command(Action execute)
			: this(execute, null)
		{
		}

		/// <summary>A command whose delegates take the command's parameter.</summary>
		public Command(Action<object> execute, Func<object, bool> canExecute = null)
		{
			_executeWithParameter = execute;
			_canExecuteWithParameter = canExecute;
		}

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			if (_canExecuteWithParameter != null)
			{
				return _canExecuteWithParameter(parameter);
			}

			if (_canExecuteFunc == null)
			{
				return true;
			}
			return _canExecuteFunc.Invoke();
		}

		public void Execute(object parameter)
		{
			if (!CanExecute(parameter))
			{
				return;
			}

			_executeAction?.Invoke();
			_executeWithParameter?.Invoke(parameter);
			// This is raised after every run so bound controls query CanExecute again.
			RaiseCanExecuteChanged();
		}

		public void RaiseCanExecuteChanged()
		{
			CanExecuteChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Command that passes a typed parameter to its execute and can-execute delegates
	/// </summary>
	/// <typeparam name="T">Type of the command parameter</typeparam>
	public class Command<T> : ICommand
	{
		private readonly Action<T> _executeAction;
		private readonly Func<T, bool> _canExecuteFunc;

		public Command(Action<T> execute, Func<T, bool> canExecute = null)
		{
			_executeAction = execute;
			_canExecuteFunc = canExecute;
		}

		public event EventHandler CanExecuteChanged;

		/// <summary>
		/// When a delegate is present, the parameter is cast to T without a check. A wrong type, or
		/// null for a value-type T, throws.
		/// </summary>
		public bool CanExecute(object parameter) => _canExecuteFunc?.Invoke((T)parameter) ?? true;

		public void Execute(object parameter)
		{
			if (!CanExecute(parameter))
			{
				return;
			}

			_executeAction?.Invoke((T)parameter);
			RaiseCanExecuteChanged();
		}

		public void RaiseCanExecuteChanged()
		{
			CanExecuteChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
