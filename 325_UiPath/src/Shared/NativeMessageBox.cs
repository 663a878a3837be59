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
            IconInformation = 0x40,
            /// <summary>
            /// The form the designers give: the buttons one by one (Yes, No), the icon (Question), the first
            /// button as default and text that sizes the box; Show turns them into the system box's flags.
            /// </summary>
            YesIsDefaultButton = 0x0,
            Question = IconQuestion,
            Yes = 0x10000000,
            No = 0x20000000,
            AutoSizeText = 0x40000000
        }

        public enum MessageBoxResult
        {
            Ok = 1,
            Cancel = 2,
            Yes = 6,
            No = 7
        }

        /// <summary>
        /// Shows the system message box over <paramref name="owner"/> and gives the button pressed; Yes and No
        /// together are the Yes/No buttons (AutoSizeText needs nothing: the system box sizes to its text).
        /// </summary>
        public static MessageBoxResult Show(string text, MessageBoxOptions options, string caption, IntPtr owner)
        {
            var buttons = (options & (MessageBoxOptions.Yes | MessageBoxOptions.No)) != 0 ? MessageBoxOptions.YesNo : 0;
            var flags = (options & ~(MessageBoxOptions.Yes | MessageBoxOptions.No | MessageBoxOptions.AutoSizeText)) | buttons;
            return (MessageBoxResult)MessageBoxW(owner, text, caption ?? string.Empty, (uint)flags);
        }

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern int MessageBoxW(IntPtr hWnd, string text, string caption, uint type);
    }
}
