using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.ActivitiesGenerator
{
    /// <summary>
    /// The activities generator's part of the workflow's application domain (the workflow domain
    /// host calls it). This version's generator types are facades made around one generation
    /// result or web document each (GenerationResultFacade, WebDocumentFacade), not services of
    /// the container, so nothing is registered.
    /// </summary>
    public static class ServiceRegistry
    {
        public static void RegisterInWorkflowDomain(IServiceLocator serviceLocator)
        {
        }
    }
}
