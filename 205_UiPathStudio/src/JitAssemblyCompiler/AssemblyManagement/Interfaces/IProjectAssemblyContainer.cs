using System.Collections.Generic;
using System.Reflection;

namespace UiPath.Studio.JitAssemblyCompiler.AssemblyManagement.Interfaces
{
    /// <summary>One assembly that the project's container holds, with the file it was loaded from.</summary>
    public interface IProjectAssembly
    {
        Assembly Assembly { get; }

        string Path { get; }
    }

    /// <summary>
    /// The assemblies of the open project that the host hands to the analyzer: the project's own (its packages'
    /// and generated ones) and the platform's.
    /// </summary>
    public interface IProjectAssemblyContainer
    {
        IReadOnlyCollection<IProjectAssembly> Assemblies { get; }

        IReadOnlyCollection<IProjectAssembly> PlatformAssemblies { get; }
    }
}
