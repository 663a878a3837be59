/*
 * Marks a property, at most once, with an Editable value that the constructor stores and callers
 * may later reassign.
 */
using System;
using UiPath.Orchestrator.AutomationSolutions.Resources;

namespace UiPath.Orchestrator.AutomationSolutions.Attributes
{
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public sealed class PropertyEditableAttribute : Attribute
	{
		public PropertyEditableAttribute(Editable editable)
		{
			Editable = editable;
		}

		public Editable Editable { get; set; }
	}
}
