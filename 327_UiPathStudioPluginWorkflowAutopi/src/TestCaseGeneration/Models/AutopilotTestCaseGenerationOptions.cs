/*
 * Holds the options for a test case generation request; FilePath and Prompt may both be null.
 */
namespace UiPath.Studio.Plugin.Workflow.Autopilot.TestCaseGeneration.Models;

public record class AutopilotTestCaseGenerationOptions
{
	public string? FilePath { get; set; }
	public string? Prompt { get; set; }
}
