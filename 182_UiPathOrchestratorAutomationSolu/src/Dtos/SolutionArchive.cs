using System.Collections.Generic;
using System.IO;

namespace UiPath.Orchestrator.AutomationSolutions.Dtos
{
	/// <summary>
	/// Holds the raw text of each bundle file plus the package streams; the extractor fills it and
	/// no parsing is done here.
	/// </summary>
	public class SolutionArchive
	{
		/// <summary>
		/// resources.json file contents
		/// </summary>
		public string ResourcesJson { get; set; }

		/// <summary>
		/// metadata.json file contents
		/// </summary>
		public string MetadataJson { get; set; }

		/// <summary>
		/// Settings for automated resources creation
		/// </summary>
		public string SettingsJson { get; set; }

		/// <summary>
		/// Solution Resource Packages (.nupkg)
		/// </summary>
		public List<Stream> Packages { get; set; }
	}
}
