/*
 * Two compile-time string constants, deprecated and current, for metadata code.
 */
namespace UiPath.Orchestrator.AutomationSolutions.Metadata
{
	public static class Constants
	{
		public const string Deprecated = "deprecated";
		public const string Current = "current";
	}
}
