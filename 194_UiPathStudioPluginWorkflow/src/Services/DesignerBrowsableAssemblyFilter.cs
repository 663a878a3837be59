/*
 * Decides which assemblies the designer may browse: IsBrowsable keeps an assembly only if it is
 * not dynamic, passes the IsBrowsable extension check, and has not been hidden. HideAssembly and
 * ShowAssembly edit a shared deny set of simple names.
 */
using System.Collections.Generic;
using System.Reflection;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class DesignerBrowsableAssemblyFilter : IDenyAssemblyFilter, IBrowsableAssemblyFilter, IDesignerAssemblyFilterService
    {
        /// <summary>
        /// Keyed by simple assembly name, so hiding one version hides every loaded version that
        /// shares that name.
        /// </summary>
        private readonly HashSet<string> _deniedAssemblyNames = new();

        public void HideAssembly(Assembly assembly)
        {
            _deniedAssemblyNames.Add(new AssemblyName(assembly.FullName).Name);
        }

        public void ShowAssembly(Assembly assembly)
        {
            // Removing a name that was never hidden has no effect.
            _deniedAssemblyNames.Remove(new AssemblyName(assembly.FullName).Name);
        }

        public bool IsBrowsable(Assembly assembly)
        {
            return !assembly.IsDynamic && assembly.IsBrowsable() &&
                   !_deniedAssemblyNames.Contains(new AssemblyName(assembly.FullName).Name);
        }
    }
}
