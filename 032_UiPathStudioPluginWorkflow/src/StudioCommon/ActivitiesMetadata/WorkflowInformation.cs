using System.Collections.Generic;

namespace UiPath.StudioCommon.ActivitiesMetadata
{
    /// <summary>
    /// What a workflow's information file tells of it: the tool tip and help link shown for it,
    /// the file of its icon, and its arguments.
    /// </summary>
    public class WorkflowInformation
    {
        /// <summary>The name the workflow is shown under (its file's name when it has no metadata file).</summary>
        public string DisplayName { get; set; }

        public string Tooltip { get; set; }

        public string HelpLink { get; set; }

        public string OriginalIconFileName { get; set; }

        public List<ArgumentInformation> Arguments { get; set; }
    }
}
