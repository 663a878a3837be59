using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver.Models;

/// <summary>
/// Compiler diagnostic ids that the references analysis reads.
/// </summary>
public static class AnalyzerIds
{
    /// <summary>The type 'T' is defined in an assembly that is not referenced ... 'Assembly, Version=...'.</summary>
    public const string CsTypeMissingReferenceErrorId = "CS0012";

    /// <summary>Reference required to assembly 'Assembly, Version=...' containing the type 'T'.</summary>
    public const string VbTypeMissingReferenceErrorId = "BC30652";

    /// <summary>Type 'T' in assembly 'A' has been forwarded to assembly 'B' ...</summary>
    public const string VbTypeMissingFromAssemblyErrorId = "BC31424";

    public static readonly IReadOnlyCollection<string> MissingTypesErrorIds =
        [CsTypeMissingReferenceErrorId, VbTypeMissingReferenceErrorId, VbTypeMissingFromAssemblyErrorId];

    /// <summary>
    /// An imported namespace that no reference holds: C#'s unknown name in a namespace (CS0234) or
    /// unknown type or namespace (CS0246), VB's Imports with no public member or not found (BC40056).
    /// </summary>
    public static readonly IReadOnlyCollection<string> NamespaceErrorIds = ["CS0234", "CS0246", "BC40056"];
}
