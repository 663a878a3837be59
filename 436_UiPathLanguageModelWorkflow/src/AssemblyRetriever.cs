/*
 * Supplies the assemblies and dynamic metadata references that callers use, taken from an optional
 * container. Without a container it falls back to the current AppDomain's loaded assemblies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using UiPath.LanguageModel.Workflow.Interfaces;

namespace UiPath.LanguageModel.Workflow
{
    internal class AssemblyRetriever : IAssemblyRetriever
    {
        private readonly IAssemblyContainer _assemblyContainer;

        public AssemblyRetriever(IAssemblyContainer assemblyContainer = null)
        {
            _assemblyContainer = assemblyContainer;
        }

        public virtual IReadOnlyCollection<Assembly> GetAssemblies()
        {
            // The AppDomain fallback also applies when the container returns null.
            return _assemblyContainer?.GetAssemblies() ?? AppDomain.CurrentDomain.GetAssemblies();
        }

        public IReadOnlyDictionary<string, MetadataReference> GetDynamicMetadataReferences()
        {
            // Keyed by assembly name; ToDictionary throws on a duplicate name. No container or no
            // references gives an empty dictionary.
            return _assemblyContainer?.GetMetadataReferences()?
                    .ToDictionary(m => m.AssemblyName, m => m.MetadataReference) ?? new();
        }
    }
}
