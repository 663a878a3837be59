using System.Windows;

namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>
    /// The workflow domain's WPF application: its set-up after the domain's services are registered, and its end
    /// when the host is disposed.
    /// </summary>
    internal static class ApplicationUtils
    {
        /// <summary>
        /// The code editor controls' own strings: this build's controls (a stand-in) carry none, so there is nothing
        /// to load.
        /// </summary>
        public static void LoadActiproStringResources()
        {
        }

        /// <summary>Nothing in the sources says which application-wide properties the domain sets: none is set.</summary>
        public static void SetApplicationWideProperties()
        {
        }

        /// <summary>Ends the domain's application (on its own thread) if the domain has one.</summary>
        public static void ShutdownApplication()
        {
            var application = Application.Current;
            application?.Dispatcher.Invoke(() => application.Shutdown());
        }
    }
}
