using System;

namespace UiPath.Shared
{
    /// <summary>
    /// The native message box's options and results, as <see cref="IMessageBoxService"/> takes and gives them;
    /// their values are the Win32 message box flags and answers.
    /// </summary>
    public static class NativeMessageBox
    {
        [Flags]
        public enum MessageBoxOptions
        {
            OkOnly = 0x0,
            YesNoCancel = 0x3,
            YesNo = 0x4,
            IconError = 0x10,
            IconQuestion = 0x20,
            IconWarning = 0x30,
            IconInformation = 0x40
        }

        public enum MessageBoxResult
        {
            Ok = 1,
            Cancel = 2,
            Yes = 6,
            No = 7
        }
    }
}
