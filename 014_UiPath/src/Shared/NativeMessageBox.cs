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

        public static void ShowError(string text, string caption, IWin32Window owner)
        {
            System.Windows.Forms.MessageBox.Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowInfo(string text, string caption, IWin32Window owner)
        {
            System.Windows.Forms.MessageBox.Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>A yes/no question; true for yes.</summary>
        public static bool ShowQuestion(string text, string caption, IWin32Window owner)
        {
            return System.Windows.Forms.MessageBox.Show(owner, text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
    }
}
