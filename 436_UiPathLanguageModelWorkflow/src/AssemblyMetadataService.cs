/*
 * Supplies Roslyn metadata references and namespace scopes for assemblies, keeping three
 * concurrent caches. The reference cache is keyed by full name, and the namespace and dependency
 * caches by simple name. GetAssemblyScope joins an activity's assembly, the non-System assemblies
 * it directly references and their exported namespaces, and picks one namespace for each requested
 * name. GetCurrentScopeNamespaces filters the context's available imports against the namespaces
 * of the assemblies in scope.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Microsoft.CodeAnalysis;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow
{
    internal class AssemblyMetadataService : IAssemblyMetadataService
    {
        private readonly IAssemblyRetriever _assemblyRetriever;
        /// <summary>
        /// May hold null for an assembly whose reference could not be built, so that assembly is
        /// not tried again.
        /// </summary>
        private readonly ConcurrentDictionary<string, MetadataReference> _assemblyReferenceCache = new();
        private readonly ConcurrentDictionary<string, ISet<string>> _assemblyNamespacesCache = new();
        private readonly ConcurrentDictionary<string, ISet<Assembly>> _assemblyDependenciesCache = new();

        public AssemblyMetadataService(IAssemblyRetriever assemblyRetriever)
        {
            _assemblyRetriever = assemblyRetriever;
        }

        /// <summary>
        /// In-memory assemblies have an empty Location, so they are looked up in the retriever's
        /// dynamic references by simple name. No match gives the default pair, whose Value is null.
        /// </summary>
        private MetadataReference GetMetadataReference(Assembly assembly)
        {
            if (string.IsNullOrEmpty(assembly.Location))
            {
                var assemblyName = assembly.GetName().Name ?? throw new InvalidOperationException("Could not identify Assembly Name");
                var dynamicMetadataReferences = _assemblyRetriever.GetDynamicMetadataReferences();
                return dynamicMetadataReferences?.FirstOrDefault(x => x.Key == assemblyName).Value;
            }
            try
            {
                // Any failure reading the file gives null rather than an exception.
                return MetadataReference.CreateFromFile(assembly.Location);
            }
            catch
            {
            }
            return null;
        }

        public IEnumerable<MetadataReference> GetAssemblyReferences(IEnumerable<Assembly> requiredAssemblies)
        {
            var references = new List<MetadataReference>();

            foreach (var assembly in requiredAssemblies)
            {
                var reference = _assemblyReferenceCache.GetOrAdd(
                    assembly.FullName ?? throw new InvalidOperationException("Could not identify Assembly Full Name"),
                    _ => GetMetadataReference(assembly));

                if (reference is not null)
                {
                    references.Add(reference);
                }
            }


            return references;
        }

        public IEnumerable<string> GetCurrentScopeNamespaces(WorkflowDeserializerContext context)
        {
            var currentScopeAssemblies = context.GetCurrentScopeAssemblies();

            // Lazy; GetAssemblyNamespaces caches each assembly's set, so repeated enumeration
            // inside the Where below does not re-scan types.
            var currentScopeNamespaces = currentScopeAssemblies.SelectMany(GetAssemblyNamespaces);

            // An available import is kept only if a scope assembly defines that namespace,
            // compared case-insensitively. The used imports are then unioned in whether or not
            // they match.
            var currentImportedScopedNamespaces = context.AvailableNamespaceImports
                .Where(ns => currentScopeNamespaces.Contains(ns, StringComparer.OrdinalIgnoreCase));

            return currentImportedScopedNamespaces.Union(context.UsedNamespaceImports).ToList();
        }

        public AssemblyScope GetAssemblyScope(Type activityType, IEnumerable<string> targetNamespaces)
        {
            var activityAssemblyName = activityType.Assembly.GetName().Name;
            // A nameless assembly or an empty target list gives an empty scope rather than the
            // activity's own.
            if (string.IsNullOrEmpty(activityAssemblyName) || !targetNamespaces.Any())
            {
                return new AssemblyScope(Array.Empty<Assembly>(), Array.Empty<string>());
            }

            var assemblyWithDependencies = _assemblyDependenciesCache
                .GetOrAdd(activityAssemblyName, _ => GetAssemblyDependencies(activityType.Assembly));

            // The activity's own namespace and assembly are always in a non-empty result, even if
            // no target matches.
            var resultNamespaces = new HashSet<string>
            {
                activityType.Namespace,
            };
            var resultImportList = new HashSet<Assembly>
            {
                activityType.Assembly,
            };

            // The activity assembly is prepended, so its namespaces are tested before those of its
            // dependencies. The query is lazy and runs once for each target name.
            var nsPerAssembly = assemblyWithDependencies
                .Prepend(activityType.Assembly)
                .SelectMany(assembly =>
                {
                    var assemblyName = assembly.GetName().Name;
                    if (string.IsNullOrEmpty(assemblyName))
                    {
                        return Array.Empty<(Assembly, string)>();
                    }

                    return _assemblyNamespacesCache
                        .GetOrAdd(assemblyName, _ => GetAssemblyNamespaces(assembly))
                        .Select(ns => (assembly, ns));
                });

            foreach (var requiredName in targetNamespaces)
            {
                foreach (var (assembly, ns) in nsPerAssembly)
                {
                    // Ordinal, case-sensitive substring match, where the first hit wins. For
                    // example, the target "Data" matches "Foo.Data.Tables" if that comes first.
                    // Order within one assembly follows hash-set enumeration.
                    if (ns.Contains(requiredName))
                    {
                        resultNamespaces.Add(ns);
                        resultImportList.Add(assembly);
                        break;
                    }
                }
            }

            return new AssemblyScope(resultImportList, resultNamespaces);
        }

        private static HashSet<Assembly> GetAssemblyDependencies(Assembly assembly)
        {
            var dependencies = new HashSet<Assembly>();
            var loadContext = AssemblyLoadContext.GetLoadContext(assembly);
            foreach (var data in assembly.GetReferencedAssemblies())
            {
                // Skips any reference whose name starts with "System", including "System.*" names.
                // Only direct references are walked, not transitive ones.
                if (data.Name?.StartsWith("System") is true)
                {
                    continue;
                }

                try
                {
                    // With no load context nothing is added. A reference that fails to resolve is
                    // skipped.
                    var resolvedAssembly = loadContext?.LoadFromAssemblyName(data);
                    if (resolvedAssembly is not null)
                    {
                        dependencies.Add(resolvedAssembly);
                    }
                }
                catch (Exception)
                {
                    // Failed to load assembly. Skipping assembly.
                }
            }

            return dependencies;
        }

        private ISet<string> GetAssemblyNamespaces(Assembly assembly)
        {
            var assemblyName = assembly.GetName().Name;
            if (string.IsNullOrEmpty(assemblyName))
            {
                return new HashSet<string>();
            }

            // Shares the cache with the lambda in GetAssemblyScope, so either path fills it for
            // the other.
            return _assemblyNamespacesCache.GetOrAdd(assemblyName, _ => ExtractNamespaces(assembly));
        }

        private static HashSet<string> ExtractNamespaces(Assembly assembly)
        {
            var namespaces = new HashSet<string>();

            foreach (var type in assembly.GetExportedTypesSafely())
            {
                try
                {
                    if (!string.IsNullOrEmpty(type.Namespace))
                    {
                        // Types with no namespace are left out, so an assembly with only global
                        // types gives an empty set.
                        namespaces.Add(type.Namespace);
                    }
                }
                catch (Exception)
                {
                    // Some types might fail to load (e.g. due to missing dependencies). So we skip those types.
                }
            }

            return namespaces;
        }
    }
}
