/*
 * Tracks a busy operation for commands. StartExecute returns a disposable token that sets
 * IsExecuting and shows the wait cursor until the token is disposed, so it fits in a using block.
 * The cursor changes are posted to the WPF dispatcher, so the token can be created and disposed
 * from any thread.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace UiPath.Agent
{
    class BusyExecuteCommand : IBusyExecuteCommand
    {
        public bool IsExecuting { get; private set; }

        public IDisposable StartExecute()
        {
            return new WaitCursor(this);
        }        
        internal class WaitCursor : IDisposable
        {
            private BusyExecuteCommand _busyExecuteCmd;
            public WaitCursor(BusyExecuteCommand busyExecuteCmd)
            {
                _busyExecuteCmd = busyExecuteCmd;
                // IsExecuting changes at once on the calling thread, while the cursor override
                // runs later on the dispatcher.
                _busyExecuteCmd.IsExecuting = true;
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    var waitCursor = Cursors.Wait;
                    Mouse.OverrideCursor = waitCursor;
                    return waitCursor;
                });

            }

            public void Dispose()
            {
                _busyExecuteCmd.IsExecuting = false;
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    Mouse.OverrideCursor = null;
                    // Makes WPF query CanExecute again, so commands that check IsExecuting become
                    // enabled once it is false.
                    CommandManager.InvalidateRequerySuggested();
                });
            }
        }
    }
}
