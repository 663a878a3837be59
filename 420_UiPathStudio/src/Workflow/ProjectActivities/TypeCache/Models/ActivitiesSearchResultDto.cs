/*
 * Holds activity search results as matching packages, the activities and a separate total count.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Workflow.ProjectActivities.TypeCache.Models
{
    public sealed class ActivitiesSearchResultDto
    {
        public List<ActivitiesPackageDto> Packages { get; set; }
        public List<ActivityDto> Activities { get; set; }
        public int TotalActivities { get; set; }
    }
}
