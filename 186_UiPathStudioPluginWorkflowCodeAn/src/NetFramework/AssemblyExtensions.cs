#if NETFRAMEWORK
using System.Reflection;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.NetFramework
{
    /// <summary>
    /// .NET Framework loads no collectible assemblies: the type lookup's check for one is always false there.
    /// </summary>
    internal static class AssemblyExtensions
    {
        extension(Assembly assembly)
        {
            public bool IsCollectible => false;
        }
    }
}
#endif
