using UiPath.StudioCommon.CustomEntities;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;

/// <summary>
/// How one generated assembly was made: its key, the provider that made it, and the provider's
/// input (an entities bundle or a typed data table).
/// </summary>
public sealed class JitAssemblyCompilerCommand
{
    public EntityAssemblyKey EntityAssemblyKey { get; set; }

    public string ProviderName { get; set; }

    public BundleOptionsDto BundleOptions { get; set; }

    public TypedDataTableDto TypedDataTableDto { get; set; }
}
