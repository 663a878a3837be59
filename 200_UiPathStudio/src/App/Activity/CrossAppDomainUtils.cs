using System.Windows;

namespace UiPath.Studio.App.Activity
{
    /// <summary>
    /// The user interface of a domain that the shell creates beside its own (the workflow designer's domain):
    /// each domain has its own WPF application object.
    /// </summary>
    public static class CrossAppDomainUtils
    {
        /// <summary>
        /// Creates the domain's application object unless it has one; it stays until it is shut down
        /// explicitly (closing the domain's windows doesn't end it).
        /// </summary>
        public static void MakeSureApplicationExists()
        {
            if (Application.Current == null)
            {
                new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            }
        }
    }
}
