using System.Collections.Generic;

namespace UiPath.Orchestrator.Core.OData
{
    /// <summary>
    /// A text search: <c>contains(A,'x') or contains(B,'x')</c>, matched when any of the properties
    /// contains the value.
    /// </summary>
    public class ContainsFilter
    {
        public List<string> PropertyNames { get; } = new List<string>();

        public string Value { get; set; }
    }
}
