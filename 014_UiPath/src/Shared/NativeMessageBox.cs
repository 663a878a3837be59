using System.Windows.Forms;
using UiPath.Core.Activities;

namespace UiPath
{
    /// <summary>Message boxes of the robot, shown on top of the other windows when asked.</summary>
    public static class NativeMessageBox
    {
        /// <summary>The box with the buttons given (their values are the Win32 button flags); the button clicked.</summary>
        public static DialogResult Show(string text, ButtonOptions buttons, string caption, bool topMost = false)
        {
            using (var owner = topMost ? new Form { TopMost = true } : null)
            {
                return System.Windows.Forms.MessageBox.Show(owner, text, caption, (MessageBoxButtons)buttons);
            }
        }

        public static void ShowError(string text, string caption = null, IWin32Window owner = null)
        {
            System.Windows.Forms.MessageBox.Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowInfo(string text, string caption = null, IWin32Window owner = null)
        {
            System.Windows.Forms.MessageBox.Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>A yes/no question; true for yes.</summary>
        public static bool ShowQuestion(string text, string caption, IWin32Window owner = null)
        {
            return System.Windows.Forms.MessageBox.Show(owner, text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
    
        /// <summary>The icon and buttons of a designer's message box.</summary>
        public enum MessageBoxOptions
        {
            Information,
            Error,
            InformationWithCancelButton
        }

        public enum MessageBoxResult
        {
            Yes,
            Cancel
        }

        /// <summary>An information or error box with OK; with the cancel button, OK answers Yes and Cancel answers Cancel.</summary>
        public static MessageBoxResult Show(string text, MessageBoxOptions options)
        {
            var buttons = options == MessageBoxOptions.InformationWithCancelButton ? MessageBoxButtons.OKCancel : MessageBoxButtons.OK;
            var icon = options == MessageBoxOptions.Error ? MessageBoxIcon.Error : MessageBoxIcon.Information;
            return System.Windows.Forms.MessageBox.Show(text, string.Empty, buttons, icon) == DialogResult.Cancel ? MessageBoxResult.Cancel : MessageBoxResult.Yes;
        }
    }
}
