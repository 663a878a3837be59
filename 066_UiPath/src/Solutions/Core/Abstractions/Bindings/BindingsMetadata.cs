namespace UiPath.Solutions.Core.Abstractions.Bindings;

/// <summary>
/// Represents a BindingsMetadata made up of:
/// - Version, the version of the binding based on automation project which should have the following format: x.y where x in mayor and y is minor e.g. (1.4).
/// - Resources, a list of Binding resource. The entries in this array depend on the the version schema.
/// </summary>
public class BindingsMetadata
{
    /// <summary>
    /// Holds a bindings version string and its resources; the list starts empty.
    /// </summary>
    public BindingsMetadata(string version)
    {
        Version = version;
        Resources = new List<BindingsResource<BaseMetadata>>();
    }

    public string Version { get; set; }

    public List<BindingsResource<BaseMetadata>> Resources { get; set; }
}
