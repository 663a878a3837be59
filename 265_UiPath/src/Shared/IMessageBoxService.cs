/*
 * Declares the operations for showing native message boxes, each with an optional owner window
 * handle.
 */
using System;

namespace UiPath.Shared
{
    public interface IMessageBoxService
    {
        /// <summary>
        /// showTopMost defaults to true, so callers must pass false to keep the box from staying
        /// above other windows.
        /// </summary>
        NativeMessageBox.MessageBoxResult Show(string text, NativeMessageBox.MessageBoxOptions options, string caption, IntPtr? hWnd = null, bool showTopMost = true);

        NativeMessageBox.MessageBoxResult ShowError(string text, string title, IntPtr? hWnd = null);

        NativeMessageBox.MessageBoxResult ShowInfo(string text, string title = null, IntPtr? hWnd = null);

        /// <summary>
        /// Returns a bool instead of a MessageBoxResult, so callers see only the yes/no outcome.
        /// </summary>
        bool ShowQuestion(string text, string title = null, IntPtr? hWnd = null);

        NativeMessageBox.MessageBoxResult ShowWarning(string text, string title = null, IntPtr? hWnd = null);

        NativeMessageBox.MessageBoxResult ShowYesNoCancelQuestion(string text, string title = null, IntPtr? hWnd = null);
    }
}
