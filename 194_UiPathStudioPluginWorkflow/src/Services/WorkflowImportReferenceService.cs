using System;
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Workflow.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// The namespaces that workflows import: the ones every workflow keeps (System, System.Linq and
    /// the generic and object-model collections, with the assemblies that hold them here), and the
    /// references a workflow's imports need among the assemblies loaded in the workflow domain.
    /// </summary>
    internal class WorkflowImportReferenceService : IWorkflowImportReferenceService
    {
        private static readonly Type[] s_defaultImportTypes = { typeof(object), typeof(Enumerable), typeof(List<>), typeof(Collection<>) };

        private readonly ConcurrentDictionary<Assembly, HashSet<string>> _namespacesByAssembly = new ConcurrentDictionary<Assembly, HashSet<string>>();

        public IEnumerable<ImportReference> DefaultImportReferences =>
            s_defaultImportTypes.Select(t => new ImportReference { Namespace = t.Namespace, Assembly = t.Assembly.GetName().Name });

        /// <summary>
        /// Each assembly loaded here that declares public types in a namespace the workflow imports,
        /// and that the workflow doesn't reference yet, is added to its references.
        /// </summary>
        public void AddAssemblyReferencesFromAppDomain(DynamicActivity activity)
        {
            var imported = new HashSet<string>(activity.GetNamespacesForImplementation() ?? new List<string>());
            var references = new List<AssemblyReference>(activity.GetReferencesForImplementation() ?? new List<AssemblyReference>());
            var referenced = new HashSet<string>(references.Select(r => r.AssemblyName?.Name ?? r.Assembly?.GetName().Name).Where(n => n != null), StringComparer.OrdinalIgnoreCase);

            var added = false;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var name = assembly.GetName();
                if (referenced.Contains(name.Name) || !GetNamespaces(assembly).Overlaps(imported))
                {
                    continue;
                }

                references.Add(new AssemblyReference { AssemblyName = name });
                referenced.Add(name.Name);
                added = true;
            }

            if (added)
            {
                activity.SetReferencesForImplementation(references);
            }
        }

        private HashSet<string> GetNamespaces(Assembly assembly)
        {
            return _namespacesByAssembly.GetOrAdd(assembly, a =>
            {
                if (a.IsDynamic)
                {
                    return new HashSet<string>();
                }

                try
                {
                    return new HashSet<string>(a.GetExportedTypes().Select(t => t.Namespace).Where(n => n != null));
                }
                catch (Exception e) when (e is ReflectionTypeLoadException || e is NotSupportedException || e is System.IO.FileNotFoundException || e is TypeLoadException)
                {
                    return new HashSet<string>();
                }
            });
        }
    }
}
