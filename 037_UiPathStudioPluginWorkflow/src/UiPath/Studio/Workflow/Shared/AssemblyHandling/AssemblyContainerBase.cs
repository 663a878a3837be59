using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Shared.Assemblies;

namespace UiPath.Studio.Workflow.Shared.AssemblyHandling
{
    /// <summary>
    /// What the assembly containers share: the assemblies loaded so far, the loading that can be
    /// cancelled from across the app domain boundary, and assemblies added after they are loaded.
    /// A derived container implements IAssemblyContainer, loads the paths (once) and hands its
    /// results to ProcessAssemblies.
    /// </summary>
    public abstract class AssemblyContainerBase : MarshalByRefServiceBase
    {
        protected static readonly AssemblyLoadResult[] s_emptyLoadArray = new AssemblyLoadResult[0];

        private readonly List<IAssemblyInfo> _assemblies = new List<IAssemblyInfo>();

        protected bool _loaded;

        public IReadOnlyCollection<IAssemblyInfo> Assemblies
        {
            get
            {
                lock (_assemblies)
                {
                    return _assemblies.ToList();
                }
            }
        }

        public bool IsDisposed => _isDisposed;

        /// <summary>
        /// Checks the token, then loads through the derived container's IAssemblyContainer.LoadAssemblies(paths).
        /// </summary>
        public AssemblyLoadResult[] LoadAssemblies(string[] paths, IAppDomainCancellationToken cancellationToken)
        {
            cancellationToken?.ThrowIfCancellationRequested();
            return ((IAssemblyContainer)this).LoadAssemblies(paths);
        }

        /// <summary>
        /// Adds an assembly that is already loaded; false when one of the same full name is there.
        /// </summary>
        public bool AddAssembly(Assembly assembly)
        {
            lock (_assemblies)
            {
                if (assembly == null || _assemblies.Any(info => info.FullName == assembly.FullName))
                {
                    return false;
                }
                _assemblies.Add(new AssemblyLoadInfo(assembly, new AssemblyLoadResult(assembly.Location, AssemblyLoadResultType.Success, string.Empty)));
                return true;
            }
        }

        /// <summary>
        /// Keeps the assemblies that loaded and returns the result of each load.
        /// </summary>
        protected AssemblyLoadResult[] ProcessAssemblies(AssemblyLoadInfo[] loaded)
        {
            lock (_assemblies)
            {
                _assemblies.AddRange(loaded.Where(info => info.LoadResultType == AssemblyLoadResultType.Success && info.Assembly != null));
            }
            return loaded.Select(info => info.Result).ToArray();
        }
    }
}
