/*
 * Event data that carries two read-only collections of assemblies, one of new assemblies and one
 * of stale assemblies.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UiPath.Studio.Plugin.Workflow.Shared.JitCustomTypes
{
    public class JitAssembliesEventArgs : EventArgs
    {
        public IReadOnlyCollection<Assembly> StaleAssemblies { get; set; }

        public IReadOnlyCollection<Assembly> NewAssemblies { get; set; }

        /// <summary>
        /// Only NewAssemblies is set here, so StaleAssemblies stays null unless a caller assigns
        /// it.
        /// </summary>
        public JitAssembliesEventArgs(IReadOnlyCollection<Assembly> newAssemblies)
        {
            NewAssemblies = newAssemblies;
        }
    }
}
