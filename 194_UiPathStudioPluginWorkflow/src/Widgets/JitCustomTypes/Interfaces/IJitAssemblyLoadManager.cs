/*
 * Declares loading an assembly from a path, reporting success as bool.
 */
using System.Reflection;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;

public interface IJitAssemblyLoadManager
{
    bool LoadAssemblyFromPath(string assemblyPath, out Assembly assembly);
}
