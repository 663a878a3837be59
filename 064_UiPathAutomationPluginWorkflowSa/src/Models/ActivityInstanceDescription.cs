/*
 * Describes one workflow activity by name, type, id, parent id and properties; as a
 * MarshalByRefObject it is reached by reference across application domains.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Automation.Plugin.Workflow.Satellite.Models
{
    [ExcludeFromCodeCoverage]
    public sealed class ActivityInstanceDescription : MarshalByRefObject
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Id { get; set; }
        public string ParentId { get; set; }
        public PropertyInstanceDescription[] Properties { get; set; }
    }
}
