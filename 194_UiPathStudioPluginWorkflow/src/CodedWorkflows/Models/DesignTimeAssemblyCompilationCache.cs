/*
 * Mutable holder for the outcome of the last design-time build: the collectible load context, the
 * loaded assembly, its metadata and Roslyn references, and error, timestamp and dirty flags, all
 * written by DesignTimeCompilerService.
 */
using System;
using System.Reflection;
using System.Runtime.Loader;
using Microsoft.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Models
{
    internal class DesignTimeAssemblyCompilationCache
    {
        public AssemblyLoadContext AssemblyContext { get; set; }
        public MetadataReference[] AssemblyMetadataReferences { get; set; }
        public Assembly Assembly { get; set; }
        public bool HasErrors { get; set; }
        public AssemblyMetadata AssemblyMetadata { get; set; }
        public DateTime LastSuccesfullyCompiled { get; set; } = DateTime.MinValue;
        /// <summary>
        /// Starts true, and DesignTimeCompilerService.CompileAsync sets it to false once its
        /// core-assembly wait has succeeded.
        /// </summary>
        public bool IsDirty { get; set; } = true;

        /// <summary>The assembly of the last build (null before the first one succeeded).</summary>
        public Assembly GetCurrentAssembly() => Assembly;
    }
}
