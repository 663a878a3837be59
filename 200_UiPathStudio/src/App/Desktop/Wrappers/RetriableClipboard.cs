using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace UiPath.Studio.App.Desktop.Wrappers
{
    /// <summary>
    /// Clipboard access that tries again while another program holds the clipboard open.
    /// </summary>
    public static class RetriableClipboard
    {
        private const int Attempts = 10;
        private const int DelayMilliseconds = 50;

        public static void SetText(string text)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    Clipboard.SetText(text);
                    return;
                }
                catch (COMException) when (attempt < Attempts)
                {
                    Thread.Sleep(DelayMilliseconds);
                }
            }
        }
    }
}
