/*
 * Common shape for solution resources: an API version string and a Kind.
 */
using UiPath.Orchestrator.AutomationSolutions.Resources;

namespace UiPath.Orchestrator.AutomationSolutions.Dtos
{
	public interface ISolutionResource
	{
		string ApiVersion { get; }

		Kind Kind { get; }
	}
}
