/*
 * Adapts sync or async delegates to ICommand for WPF bindings. Every constructor funnels into one
 * Func<object, Task>, and Execute marks the command busy until that task completes; while busy,
 * CanExecute returns false and repeat Execute calls are ignored. Changes to the busy flag ask
 * CommandManager for a requery so bound controls refresh. Failures are traced and rethrown, on the
 * captured synchronization context when there is one.
 */
using JetBrains.Annotations;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace UiPath.TorvaVio.WPF
{
    /// <summary>
    /// Represents a command that can be bound to an UI Interface
    /// </summary>
    internal class RelayCommand : ICommand
    {
        [NotNull]
        private readonly Predicate<object> _canExecute;

        [NotNull]
        private readonly Func<object, Task> _execute;

        private bool _isExecuting;

        /// <summary>
        /// Subscriptions go straight to CommandManager.RequerySuggested, so the command never
        /// raises the event itself and relies on WPF requeries.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public RelayCommand([NotNull] Func<object, Task> execute, [CanBeNull] Predicate<object> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public RelayCommand([NotNull] Func<Task> execute)
            : this(_ => execute(), null)
        {
        }

        public RelayCommand([NotNull] Func<object, Task> execute)
            : this(execute: execute, canExecute: null)
        {
        }

        public RelayCommand([NotNull] Action execute)
            : this(_ => execute(), null)
        {
        }

        /// <summary>
        /// Resolves to the Action&lt;object&gt;, Predicate&lt;object&gt; constructor below, which
        /// wraps the action in a completed task.
        /// </summary>
        public RelayCommand([NotNull] Action<object> execute)
            : this(execute: execute, canExecute: null)
        {
        }

        public RelayCommand([NotNull] Action<object> execute, [CanBeNull] Predicate<object> canExecute)
            : this(obj =>
            {
                execute(obj);
                return Task.CompletedTask;
            }, canExecute)
        {
        }

        public bool CanExecute(object parameter)
        {
            // A running command reports false so bound buttons stay disabled until it finishes.
            if (IsExecuting)
            {
                return false;
            }

            try
            {
                return _canExecute == null || _canExecute(parameter);
            }
            catch (Exception e)
            {
                Trace.TraceWarning(e.ToString());
                throw;
            }
        }

        public void Execute(object parameter)
        {
            if (IsExecuting)
            {
                return;
            }

            try
            {
                IsExecuting = true;
                // Captured before starting, because the continuation may run on another thread; a
                // fault is then rethrown on the caller's context, such as the WPF dispatcher.
                var context = SynchronizationContext.Current;
                _execute(parameter).ContinueWith(result =>
                {
                    // Cleared whether the task succeeded, faulted or was cancelled.
                    IsExecuting = false;

                    if (result.IsFaulted && result.Exception != null)
                    {
                        Trace.TraceWarning(result.Exception.Message);
                        if (context != null)
                        {
                            context.Post(_ => HandleException(result.Exception), null);
                        }
                        else
                        {
                            HandleException(result.Exception);
                        }
                    }
                });
            }
            catch (Exception e)
            {
                // Reached when _execute throws before returning a task, for example a failing
                // synchronous Action wrapper; the flag is cleared so the command is not left
                // disabled, and the exception goes back to the caller of Execute.
                IsExecuting = false;
                HandleException(e);
            }
        }

        private bool IsExecuting
        {
            get { return _isExecuting; }
            set
            {
                // Requery only on a real change, which avoids needless CanExecute sweeps.
                if (_isExecuting != value)
                {
                    _isExecuting = value;
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        private void HandleException(Exception ex)
        {
            Trace.TraceWarning(ex.Message);
            throw ex;
        }
    }
}
