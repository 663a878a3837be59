/*
 * Try-pattern extraction of a SolutionArchive from a stream. The boolean result reports whether it
 * succeeded, and the archive comes back through the out value.
 */
using System.IO;
using System.IO.Compression;
using Newtonsoft.Json;
using Castle.Core.Logging;
using UiPath.Orchestrator.AutomationSolutions.Dtos;

namespace UiPath.Orchestrator.AutomationSolutions.Services
{
	public interface ISolutionArchiveExtractor
	{
		bool TryExtract(Stream archiveStream, out SolutionArchive solutionArchive);
	}
}
