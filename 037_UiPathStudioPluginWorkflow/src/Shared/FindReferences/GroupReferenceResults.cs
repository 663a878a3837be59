using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Shared.FindReferences.Models;

namespace UiPath.Studio.Plugin.Workflow.Shared.FindReferences
{
    /// <summary>
    /// The results found in one file, shown under the group's name (the file's project-relative path).
    /// </summary>
    public class GroupReferenceResults
    {
        public GroupReferenceResults(string groupName, IEnumerable<IReferenceResult> results)
        {
            GroupName = groupName;
            Results = results?.ToList() ?? new List<IReferenceResult>();
        }

        public string GroupName { get; }

        public IReadOnlyList<IReferenceResult> Results { get; }
    }
}
