using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.CSharp.Utilities
{
    /// <summary>
    /// Helper class that has methods related to assmblies
    /// </summary>
    public static class MetadataHelper
    {
        /// <summary>
        /// Keyed by the exact string passed to GetMetadataReference, so a full name and a short
        /// name for the same assembly are cached as separate entries.
        /// </summary>
        private static readonly ConcurrentDictionary<string, AssemblyMetadata> _cache
                       = new ConcurrentDictionary<string, AssemblyMetadata>();

        /// <summary>
        /// Gets an assembly by its name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static Assembly GetAssemblyByName(string name)
        {
            var loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            // An exact full-name match wins over the short-name fallback below, so when several
            // versions are loaded the requested one is preferred.
            var assembly = loadedAssemblies.FirstOrDefault(assembly => assembly.FullName == name);
            if (assembly != null)
            {
                return assembly;
            }

            // if the full name of the assembly could not be resolved, we try with the short name
            string shortName = name.Split(',').FirstOrDefault();
            return loadedAssemblies.FirstOrDefault(assembly => assembly.GetName().Name == shortName);
        }

        /// <summary>
        /// Gets all <see cref="MetadataReference"/> for the list ot referenced assemblies. 
        /// </summary>
        /// <param name="referencedAssemblies"></param>
        /// <returns>The list with all <see cref="MetadataReference"/> found. If one or more assemblies in the
        /// list could not be loaded, their corresponding <see cref="MetadataReference"/> won't be included in the list
        /// </returns>
        public static IEnumerable<MetadataReference> GetMetadataReferences(IEnumerable<string> referencedAssemblies)
        {
            var metaData = referencedAssemblies.Select(GetMetadataReference)
                                               .Where(metadata => metadata != null);

            // OfType also drops nulls, so a null is never returned for an assembly that failed to
            // load.
            return metaData.OfType<MetadataReference>();
        }

        /// <summary>
        /// Gets the metadata for the referenced assembly to be used as a reference 
        /// in the compilation
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns>The <see cref="MetadataReference"/> for the provided assembly or null if
        /// the assembly could not be loaded</returns>
        public static MetadataReference GetMetadataReference(string assembly)
        {
            // A cache hit skips the AppDomain lookup and file read; a new reference is still
            // created from the cached metadata.
            if (_cache.TryGetValue(assembly, out AssemblyMetadata metadata))
            {
                return metadata.GetReference();
            }

            try
            {
                var loadedAssembly = GetAssemblyByName(assembly);
                // Essentially assembly.Location points to the dll file of the assembly on the disk
                var path = loadedAssembly?.Location ?? string.Empty;

                // Assemblies not loaded in the AppDomain, or loaded from memory with no file
                // location, yield an empty path and are skipped without being cached.
                if (string.IsNullOrWhiteSpace(path))
                {
                    return null;
                }

                metadata = AssemblyMetadata.CreateFromFile(path);
                // The cache is written only after the file was read successfully, so failures are
                // retried on the next call.
                _cache[assembly] = metadata;
                return metadata.GetReference();
            }
            catch (Exception e)
            {
                // Any load failure is traced and turned into null so that one bad assembly does
                // not stop the others from being resolved.
                e.Trace(null);
                return null;
            }
        }
    }
}
