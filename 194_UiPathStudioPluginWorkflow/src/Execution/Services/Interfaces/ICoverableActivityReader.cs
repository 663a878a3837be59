/*
 * Reads the ids of the coverable activities for one workflow path.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Execution.Services.Interfaces
{
    public interface ICoverableActivityReader
    {
        IEnumerable<string> GetCoverableActivityIds(string workflowPath);
    }
}
