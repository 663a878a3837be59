using System;
using UiPath.Orchestrator.AutomationSolutions.Resources;

namespace UiPath.Orchestrator.AutomationSolutions.Attributes
{
	/// <summary>
	/// Declares the value type of a spec property; at most one per property.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public sealed class ResourceTypeAttribute : Attribute
	{
		public ResourceTypeAttribute(
		       ResourceType resourceType,
		       string[] symbols = null)
		{
			ResourceType = resourceType;
			// Null when no symbols are given, so readers must handle a missing array as well as an
			// empty one.
			Symbols = symbols;
		}

		/// <summary>
		/// Gets or sets resource type
		/// </summary>
		public ResourceType ResourceType { get; set; }

		/// <summary>
		/// Gets or sets if the property describes a tenant unique symbol resource type
		/// </summary>
		public string[] Symbols { get; set; }
	}
}
