using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Errors
{
    /// <summary>
    /// The errors' part of the workflow's application domain (the workflow domain host calls it).
    /// This version makes the workflow's errors with the static ErrorSourceFactory, so nothing is
    /// registered.
    /// </summary>
    public static class ServiceRegistry
    {
        public static void RegisterInWorkflowDomain(IServiceLocator serviceLocator)
        {
        }
    }
}
