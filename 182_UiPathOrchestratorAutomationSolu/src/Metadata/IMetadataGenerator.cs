/*
 * Contract that produces metadata text, a checksum, and resources grouped by Kind in a read-only
 * dictionary of lists.
 */
using System.Collections.Generic;
using UiPath.Orchestrator.AutomationSolutions.Resources;

namespace UiPath.Orchestrator.AutomationSolutions.Metadata
{
	public interface IMetadataGenerator
	{
		public string GetMetadata();

		public string GetChecksum();

		public IReadOnlyDictionary<Kind, List<Resource>> GetResources();
	}
}
