/*
 * Extends the browsable-assembly filter with calls that hide an assembly or show it again.
 */
using System.Reflection;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    internal interface IBlacklistAssemblyFilter : IBrowsableAssemblyFilter
    {
        void HideAssembly(Assembly assembly);
        void ShowAssembly(Assembly assembly);
    }
}
