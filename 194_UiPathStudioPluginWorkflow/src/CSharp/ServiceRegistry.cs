using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.CSharp.Utilities;

namespace UiPath.Studio.Plugin.Workflow.CSharp
{
    /// <summary>
    /// The C# expression services of the workflow's application domain (the workflow domain host
    /// calls it).
    /// </summary>
    public static class ServiceRegistry
    {
        public static void RegisterInWorkflowDomain(IServiceLocator serviceLocator)
        {
            // One cache per domain: the next expression with the same references reuses the last compilation.
            serviceLocator.RegisterType<ICSharpCompilationCache, CSharpCompilationCache>(RegistrationType.Singleton);
        }
    }
}
