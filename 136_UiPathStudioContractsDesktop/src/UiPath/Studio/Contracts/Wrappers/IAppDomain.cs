using System;
using System.Reflection;

namespace UiPath.Studio.Contracts.Wrappers
{
    /// <summary>
    /// The current application domain: its base folder and loaded assemblies.
    /// </summary>
    public interface IAppDomain
    {
        string BaseDirectory { get; }

        Assembly[] GetAssemblies();

        event ResolveEventHandler AssemblyResolve;

        /// <summary>Raised after an assembly is loaded into the domain.</summary>
        event AssemblyLoadEventHandler AssemblyLoad;

        /// <summary>Raised when the process is about to exit.</summary>
        event EventHandler ProcessExit;
    }
}
