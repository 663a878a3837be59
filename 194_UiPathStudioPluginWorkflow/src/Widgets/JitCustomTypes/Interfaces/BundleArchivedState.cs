using UiPath.StudioCommon.CustomEntities;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;

/// <summary>
/// What is stored in a custom-types bundle folder: for each assembly name, the key, namespace and
/// provider of the assembly stored there.
/// </summary>
public sealed class BundleArchivedState
{
    public Dictionary<string, AssemblyState> AssemblyStates { get; set; } = new();
}

/// <summary>One stored custom-types assembly: its key, the namespace of its types and the provider that made it.</summary>
public sealed class AssemblyState
{
    public EntityAssemblyKey Key { get; set; }

    public string Namespace { get; set; }

    public string ProviderName { get; set; }
}
