/*
 * Puts native message boxes behind an interface, so callers can show general, error, info, warning
 * and question dialogs. Each dialog takes an optional owner window handle.
 */
using System;

namespace UiPath.Shared
{
    public interface IMessageBoxService
    {
        /// <summary>
        /// The showTopMost flag defaults to true, so dialogs are top-most unless the caller turns
        /// it off.
        /// </summary>
        NativeMessageBox.MessageBoxResult Show(string text, NativeMessageBox.MessageBoxOptions options, string caption, IntPtr? hWnd = null, bool showTopMost = true);
        NativeMessageBox.MessageBoxResult ShowError(string text, string title, IntPtr? hWnd = null);
        NativeMessageBox.MessageBoxResult ShowInfo(string text, string title = null, IntPtr? hWnd = null);
        /// <summary>
        /// A yes/no question returns a bool rather than a MessageBoxResult, unlike
        /// ShowYesNoCancelQuestion.
        /// </summary>
        bool ShowQuestion(string text, string title = null, IntPtr? hWnd = null);
        NativeMessageBox.MessageBoxResult ShowWarning(string text, string title = null, IntPtr? hWnd = null);
        NativeMessageBox.MessageBoxResult ShowYesNoCancelQuestion(string text, string title = null, IntPtr? hWnd = null);
    }
}
