/*
 * Represents a resource whose kind is not recognised, keeping only its identifier. Kind is always
 * Unknown, and ApiVersion is set to an empty string rather than null.
 */
using UiPath.Orchestrator.AutomationSolutions.Resources;

namespace UiPath.Orchestrator.AutomationSolutions.Dtos
{
	public class UnknownSolutionResource : ISolutionResource
	{
		public UnknownSolutionResource(ResourceIdentificationDto identifier)
		{
			Identifier = identifier;
			ApiVersion = string.Empty;
		}

		public ResourceIdentificationDto Identifier { get; }

		public string ApiVersion { get; private set; }

		public Kind Kind => Kind.Unknown;
	}
}
