/*
 * Contract that keeps the UI layer's dialogs, file picking, busy indicator, window handle and
 * thread marshalling apart from the code that needs them. Callers choose the dialog kind and the
 * buttons through the Components enums.
 */
using System;
using System.Windows;
using UiPath.Bootstrapper.UI.Components;

namespace UiPath.Bootstrapper.UI.Interfaces
{
    public interface IInteractionService
    {
        void ShowMessageBox(string message, DialogBoxType type = DialogBoxType.Info);
        /// <summary>
        /// Takes the message as a delegate rather than a string, so the implementation decides when
        /// the text is built.
        /// </summary>
        bool ShowYesNoMessageBox(Func<string> getMessage, DialogBoxType type = DialogBoxType.Info, DialogBoxButtons buttons = DialogBoxButtons.YesNo);
        void ShowMessageBox(Func<string> getMessage, DialogBoxType type = DialogBoxType.Info, DialogBoxButtons buttons = DialogBoxButtons.Ok);
        bool ShowYesNoMessageBox(Func<string> getHeader, Func<string> getMessage, DialogBoxType type = DialogBoxType.Info, DialogBoxButtons buttons = DialogBoxButtons.YesNo);
        string ShowFileSelector();
        void CloseUIAndExit();
        void RunOnUIThread(Action body);
        /// <summary>
        /// The generic overload hands back the value that the delegate computes on the UI thread.
        /// </summary>
        T RunOnUIThread<T>(Func<T> uiThreadAction);
        IntPtr GetMainWindowHandle();
        void ShowBusyIndicator(string displayText);
        void HideBusyIndicator();
    }
}
