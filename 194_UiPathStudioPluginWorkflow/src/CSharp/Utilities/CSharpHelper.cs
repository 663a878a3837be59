using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Studio.Plugin.Workflow.CSharp.Utilities
{
    /// <summary>
    /// The imports (namespaces and assembly references) that the C# expressions of a workflow can
    /// use.
    /// </summary>
    internal static class CSharpHelper
    {
        /// <summary>
        /// The imports in scope at the activity; with includeImplementation, also those that the
        /// activity declares for its own implementation (an activity builder's or a root's).
        /// </summary>
        public static void GetAllImportReferences(Activity activity, bool includeImplementation, out IList<string> namespaces, out IList<AssemblyReference> assemblies)
        {
            var allNamespaces = new List<string>(TextExpression.GetNamespacesInScope(activity) ?? Enumerable.Empty<string>());
            var allAssemblies = new List<AssemblyReference>(TextExpression.GetReferencesInScope(activity) ?? Enumerable.Empty<AssemblyReference>());

            if (includeImplementation)
            {
                allNamespaces.AddRange(TextExpression.GetNamespacesForImplementation(activity) ?? Enumerable.Empty<string>());
                allAssemblies.AddRange(TextExpression.GetReferencesForImplementation(activity) ?? Enumerable.Empty<AssemblyReference>());
            }

            namespaces = allNamespaces.Distinct().ToList();
            assemblies = allAssemblies.Distinct().ToList();
        }
    }
}
