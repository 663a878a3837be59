namespace UiPath.StudioCommon.CustomEntities;

/// <summary>
/// The custom-types state of a project: the hash of its active assemblies' names (which names the
/// folder they are stored in), and the discarded assemblies with their replacements.
/// </summary>
public sealed class WorkflowState
{
    public string BundleHash { get; set; }

    public List<string> DiscardedAssemblyNames { get; set; } = new();

    public Dictionary<string, string> DiscardedAssemblyReplacements { get; set; } = new();
}
