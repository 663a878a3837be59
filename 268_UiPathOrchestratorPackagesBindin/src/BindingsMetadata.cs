using System.Collections.Generic;

namespace UiPath.Orchestrator.Packages.Bindings
{
    /// <summary>
    /// The bindings that a package declares: the resources it uses.
    /// </summary>
    public class BindingsMetadata
    {
        public List<PackageResource> Resources { get; set; }
    }
}
