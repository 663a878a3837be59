using UiPath.Studio.Contracts;
using UiPath.Studio.JitAssemblyCompiler.GlobalVariables;
using UiPath.Studio.JitAssemblyCompiler.Services;
using UiPath.Studio.Plugin.Workflow.Contracts.GlobalVariables;
using UiPath.Studio.Plugin.Workflow.Contracts.JitCustomTypes;

namespace UiPath.Studio.JitAssemblyCompiler
{
    public static class ServiceRegistry
    {
        /// <summary>
        /// The compiled custom-types and global-variables assemblies of a project; a host may
        /// register its own afterwards.
        /// </summary>
        public static void Register(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IJitAssemblyShellService, JitAssemblyShellService>();
            serviceLocator.RegisterType<IGlobalVariablesShellService, GlobalVariablesShellService>();
        }
    }
}
