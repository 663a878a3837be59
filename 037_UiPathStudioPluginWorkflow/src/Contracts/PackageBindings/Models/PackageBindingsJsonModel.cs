using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Contracts.PackageBindings.Models
{
    /// <summary>
    /// One package binding as the bindings generator hands it over: the bound resource (a
    /// connection, or a resource property), its properties, its metadata (Connector,
    /// DisplayLabel, ...) and the activity it was generated for.
    /// </summary>
    public class PackageBindingsJsonModel
    {
        public string Resource { get; set; }

        public Dictionary<string, BindingProperty> Value { get; set; } = new Dictionary<string, BindingProperty>();

        public Dictionary<string, string> Metadata { get; set; } = new Dictionary<string, string>();

        public string ActivityId { get; set; }

        public string ActivityDisplayName { get; set; }
    }
}
