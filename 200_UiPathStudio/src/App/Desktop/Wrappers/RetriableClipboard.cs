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

        public static void SetText(string text) => Retry(() => Clipboard.SetText(text));

        public static void SetDataObject(object data, bool copy) => Retry(() => Clipboard.SetDataObject(data, copy));

        public static IDataObject GetDataObject() => Retry(Clipboard.GetDataObject);

        public static string GetText() => Retry(Clipboard.GetText);

        private static void Retry(System.Action action) => Retry(() => { action(); return true; });

        private static T Retry<T>(System.Func<T> action)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    return action();
                }
                catch (COMException) when (attempt < Attempts)
                {
                    Thread.Sleep(DelayMilliseconds);
                }
            }
        }
    }
}
