/*
 * Contract that returns the coverable activity IdRefs for a workflow file path.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Execution.Services
{
    public interface ICoverableActivityReader
    {
        IEnumerable<string> GetCoverableActivityIds(string workflowPath);
    }
}
