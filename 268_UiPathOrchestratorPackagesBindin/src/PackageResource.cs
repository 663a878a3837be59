using System.Collections.Generic;

namespace UiPath.Orchestrator.Packages.Bindings
{
    /// <summary>
    /// A resource that a package's bindings name: its type, its key, a comment and its named
    /// values; the "name" value holds the resource's name.
    /// </summary>
    public class PackageResource
    {
        public const string NamePropertyName = "name";

        public PackageResourceType ResourceType { get; set; }

        public string ResourceKey { get; set; }

        public string Comment { get; set; }

        public IDictionary<string, PackageResourceProperty> DynamicValues { get; set; } = new Dictionary<string, PackageResourceProperty>();

        public PackageResourceProperty NameProperty =>
            DynamicValues != null && DynamicValues.TryGetValue(NamePropertyName, out var property) ? property : null;
    }
}
