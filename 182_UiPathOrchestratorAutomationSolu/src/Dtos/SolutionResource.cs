/*
 * Generic resource wrapper that pairs an API version and a Kind with a typed spec. All three are
 * set in the constructor and have only private setters.
 */
using UiPath.Orchestrator.AutomationSolutions.Resources;

namespace UiPath.Orchestrator.AutomationSolutions.Dtos
{
	public class SolutionResource<TResourceSpec> : ISolutionResource
	{
		public SolutionResource(
		       string apiVersion,
		       Kind kind,
		       TResourceSpec spec)
		{
			Spec = spec;
			Kind = kind;
			ApiVersion = apiVersion;
		}

		public TResourceSpec Spec { get; private set; }
		public string ApiVersion { get; private set; }
		public Kind Kind { get; private set; }
	}
}
