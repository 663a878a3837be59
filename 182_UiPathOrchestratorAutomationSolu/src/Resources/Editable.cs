using System;

namespace UiPath.Orchestrator.AutomationSolutions.Resources
{
	public enum Editable
	{
		/// <summary>
		/// Kept as a member but marked obsolete, so any use produces a compiler warning.
		/// </summary>
		[Obsolete("Not implemented, cannot be used.")]
		Locked,

		// Install Time Editable
		Install,

		// Runtime Editable
		Runtime
	}
}
