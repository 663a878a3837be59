/*
 * Carries the triggers half of a search response: the matching packages, the triggers and their
 * total count.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Orchestrator.TypeCache.Models;

public sealed class TriggersSearchResultDto
{
    public List<ActivitiesPackageDto> Packages { get; set; }

    public List<ActivityDto> Triggers { get; set; }

    public int TotalTriggers { get; set; }
}
