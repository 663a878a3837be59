/*
 * Adds to the browsable filter the ability to hide or show a given assembly.
 */
using System.Reflection;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    interface IDesignerAssemblyFilterService : IBrowsableAssemblyFilter
    {
        void HideAssembly(Assembly assembly);

        void ShowAssembly(Assembly assembly);
    }
}
