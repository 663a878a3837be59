using System.IO;
using UiPath.Orchestrator.AutomationSolutions.Core.Dtos;

namespace UiPath.Orchestrator.AutomationSolutions.Core.Services;

public interface ISolutionArchiveExtractor
{
    /// <summary>
    /// Reads the solution files out of a zip archive; throws a bad request for an archive that
    /// can't be read. The stream is closed afterwards unless leaveOpen is set.
    /// </summary>
    SolutionArchive Extract(Stream archiveStream, bool leaveOpen);
}
