/*
 * Contract deciding whether a reflected assembly is browsable.
 */
using System.Reflection;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    interface IBrowsableAssemblyFilter
    {
        bool IsBrowsable(Assembly assembly);
    }
}
