/*
 * Carries the activities half of a search response: the matching packages, the matching activities
 * and a total count.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Orchestrator.TypeCache.Models;

public sealed class ActivitiesSearchResultDto
{
    public List<ActivitiesPackageDto> Packages { get; set; }

    public List<ActivityDto> Activities { get; set; }

    public int TotalActivities { get; set; }
}
