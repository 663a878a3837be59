/*
 * Registers the C# compiler as the single shared implementation returned for the abstract
 * GlobalVariablesCompiler type.
 */
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.GlobalVariables
{
    public static class GlobalVariablesServiceRegistry
    {
        public static void Register(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<GlobalVariablesCompiler, CSharpGlobalVariablesCompiler>(RegistrationType.Singleton);
        }
    }
}
