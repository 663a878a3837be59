/*
 * Holds trigger search results as matching packages, the triggers and a separate total count.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Workflow.ProjectActivities.TypeCache.Models
{
    public sealed class TriggersSearchResultDto
    {
        public List<ActivitiesPackageDto> Packages { get; set; }
        public List<ActivityDto> Triggers { get; set; }
        public int TotalTriggers { get; set; }
    }
}
