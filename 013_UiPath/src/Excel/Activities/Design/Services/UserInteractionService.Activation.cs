namespace UiPath.Excel.Activities.Design.Services
{
    internal partial class UserInteractionService
    {
        /// <summary>The system dialog window class.</summary>
        private const string DialogWindowClass = "#32770";

        /// <summary>
        /// Brings the question box with this title to the front (it may open behind Excel, which the designer
        /// has just started); nothing happens when no such box is open.
        /// </summary>
        private static void ActivateMessageBox(string title)
        {
            var handle = NativeMethods.FindWindow(DialogWindowClass, title);
            if (handle != System.IntPtr.Zero)
            {
                NativeMethods.SetForegroundWindow(handle);
            }
        }
    }
}
