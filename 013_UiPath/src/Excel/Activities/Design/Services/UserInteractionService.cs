/*
 * Asks the user a Yes/No question in a topmost native message box and returns true only when Yes
 * is chosen. When no owner handle is given, it falls back to the main window of the current
 * process.
 */
using System;
using System.Diagnostics;
using System.Windows.Threading;
using UiPath.Excel.Activities.Design.Common;

namespace UiPath.Excel.Activities.Design.Services
{
    /// <summary>
    /// Interaction with the user through dialogs and console.
    /// </summary>
    internal partial class UserInteractionService : IUserInteractionService
    {
        public bool ShowQuestion(string message, string title, IntPtr owner)
        {
            if (owner == IntPtr.Zero)
            {
                owner = MainWindowHandle();
            }

            // The call is queued before the blocking MessageBox call, so it can run only after the
            // native box starts pumping messages on this thread.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => ActivateMessageBox(title)));
            NativeMethods.MessageBoxOptions messageBoxOptions = NativeMethods.MessageBoxOptions.YesNo
                                           | NativeMethods.MessageBoxOptions.IconQuestion
                                           | NativeMethods.MessageBoxOptions.Topmost;
            return NativeMethods.MessageBox(owner, message, title, messageBoxOptions) ==
                   NativeMethods.MessageBoxResult.Yes;
        }

        private static IntPtr MainWindowHandle()
        {
            try
            {
                using (var curProcess = Process.GetCurrentProcess())
                {
                    return curProcess.MainWindowHandle;
                }
            }
            catch
            {
                // Any failure while reading the process gives IntPtr.Zero, so the box is then
                // shown without an owner window.
                return IntPtr.Zero;
            }
        }
    }
}
