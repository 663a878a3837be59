/*
 * Shows native Yes/No question and error message boxes through NativeMessageBox; ShowQuestion
 * returns true only when the user picks Yes.
 */
using System;
using UiPath.Shared.Services;

namespace UiPath.Excel.Helpers;

public class DialogService : IDialogService
{
    public bool ShowQuestion(string text, string title = null, IntPtr? hWnd = null)
    {
        return NativeMessageBox.Show(text, NativeMessageBox.MessageBoxOptions.YesNo | NativeMessageBox.MessageBoxOptions.IconQuestion, title, hWnd, true) == NativeMessageBox.MessageBoxResult.Yes;
    }

    public void ShowError(string text, string title = null, IntPtr? hWnd = null)
    {
        NativeMessageBox.ShowError(text, title, hWnd);
    }
}
