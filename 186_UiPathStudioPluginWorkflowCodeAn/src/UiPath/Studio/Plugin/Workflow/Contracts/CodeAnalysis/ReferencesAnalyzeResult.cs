using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Contracts.CodeAnalysis
{
    /// <summary>
    /// What a references analysis found: the referenced assemblies (simple names) that the code uses,
    /// and, for a deep scan, the imported namespaces that no reference holds.
    /// </summary>
    public class ReferencesAnalyzeResult
    {
        public IReadOnlyCollection<string> UsedAssembliesReferences { get; set; }

        public IReadOnlyCollection<string> UnavailableNamespaces { get; set; }
    }
}
