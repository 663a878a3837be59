/*
 * Describes a property by name and type name. The sealed subclass adds the property's current
 * value on an instance.
 */
namespace UiPath.Automation.Plugin.Workflow.Satellite.Models
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    public class PropertyDescription : MarshalByRefObject //required for remoting
    {
        public string Name { get;  set; }
        public string TypeName { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public sealed class PropertyInstanceDescription : PropertyDescription
    {
        /// <summary>
        /// The current value is held as a string.
        /// </summary>
        public string CurrentValue { get; set; }
    }
}
