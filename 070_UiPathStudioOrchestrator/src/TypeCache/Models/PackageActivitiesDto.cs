/*
 * Response body for one package, with its activities and its triggers in separate lists.
 */
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Studio.Orchestrator.TypeCache.Models;

public sealed class PackageActivitiesDto
{
    public List<ActivityDto> Activities { get; set; }

    public List<ActivityDto> Triggers { get; set; }

    public ActivityDto[] GetAllActivities()
    {
        // A null list counts as empty, and Union removes only objects that are the same reference
        // in both lists.
        return (Activities ?? Enumerable.Empty<ActivityDto>()).Union(Triggers ?? Enumerable.Empty<ActivityDto>()).ToArray();
    }
}
