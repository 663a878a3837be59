using Newtonsoft.Json.Linq;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;

/// <summary>
/// The stored form of the options of an entities bundle (its name, hash and the bundle itself),
/// kept in the custom-types schema so the bundle's assembly can be built again.
/// </summary>
/// <remarks>
/// The bundle's model (EntitiesBundle) and the live options (BundleOptions) are part 072's view-model
/// types, which this .NET Framework build can't reference; the bundle is kept here as its JSON, so a
/// schema that the custom types generator wrote is read and written back unchanged.
/// </remarks>
public sealed class BundleOptionsDto
{
    public string BundleName { get; set; }

    public string Hash { get; set; }

    public JToken EntitiesBundle { get; set; }
}
