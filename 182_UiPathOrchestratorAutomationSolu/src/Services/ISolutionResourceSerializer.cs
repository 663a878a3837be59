using System.Collections.Generic;
using UiPath.Orchestrator.AutomationSolutions.Dtos;
using UiPath.Orchestrator.AutomationSolutions.Resources.V1;

namespace UiPath.Orchestrator.AutomationSolutions.Services
{
	/// <summary>
	/// Service to deserialize resource and metadata files from Orchestrator bundles (that correspond to the current API version).
	/// </summary>
	public interface ISolutionResourceSerializer
	{
		/// <summary>
		/// Deserializes the resources of a bundle if the file corresponds to the current API version.
		/// </summary>
		/// <param name="resourcesJson">contents of resources.json file</param>
		/// <returns>List of resources</returns>
		IEnumerable<ISolutionResource> DeserializeResources(string resourcesJson);

		/// <summary>
		/// Deserializes the metadata of a bundle if the file corresponds to the current API version.
		/// </summary>
		/// <param name="metadataJson">contents of metadata.json file</param>
		/// <returns>Bundle metadata</returns>
		SolutionResource<SolutionMetadataDto> DeserializeMetadata(string metadataJson);
	}
}
