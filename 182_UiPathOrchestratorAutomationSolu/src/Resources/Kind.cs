namespace UiPath.Orchestrator.AutomationSolutions.Resources
{
	public enum Kind
	{
		/// <summary>
		/// First member, so it is the default value of an uninitialised Kind.
		/// </summary>
		Unknown, // For when a V2 bundle contains a resource of an unknown type (Orch version older than the bundle's)
		Asset,
		Queue,
		Package,
		Machine,
		Metadata
	}
}
