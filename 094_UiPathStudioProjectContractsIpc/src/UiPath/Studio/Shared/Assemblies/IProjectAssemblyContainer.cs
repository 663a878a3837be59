using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace UiPath.Studio.Shared.Assemblies
{
    /// <summary>An assembly that the project's container holds.</summary>
    public interface IProjectAssembly
    {
        Assembly Assembly { get; }
    }

    /// <summary>
    /// The assemblies that the open project's code compiles against: the project's own (its packages' and
    /// generated ones, loaded on demand by GetAssembliesAsync), the target framework's reference files and the
    /// platform's assemblies.
    /// </summary>
    public interface IProjectAssemblyContainer
    {
        IReadOnlyCollection<IProjectAssembly> Assemblies { get; }

        IReadOnlyCollection<IProjectAssembly> PlatformAssemblies { get; }

        /// <summary>The paths of the target framework's reference assemblies.</summary>
        IReadOnlyCollection<string> FrameworkAssemblies { get; }

        Task<IReadOnlyCollection<IProjectAssembly>> GetAssembliesAsync();
    }
}
