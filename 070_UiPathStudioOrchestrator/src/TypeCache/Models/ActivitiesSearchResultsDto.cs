/*
 * Wraps both halves of a search response and merges them, giving packages keyed by id and one
 * sequence that holds both activities and triggers.
 */
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Studio.Orchestrator.TypeCache.Models;

public sealed class ActivitiesSearchResultsDto
{
    public ActivitiesSearchResultDto ActivitiesCollection { get; set; }

    public TriggersSearchResultDto TriggersCollection { get; set; }

    public Dictionary<int, ActivitiesPackageDto> GetPackagesDictionary()
    {
        // A null collection or a null list yields an empty dictionary, and a duplicate id within
        // one list makes ToDictionary throw.
        Dictionary<int, ActivitiesPackageDto> dictionary = ActivitiesCollection?.Packages?.ToDictionary((ActivitiesPackageDto p) => p.Id) ?? new Dictionary<int, ActivitiesPackageDto>();
        Dictionary<int, ActivitiesPackageDto> dictionary2 = TriggersCollection?.Packages?.ToDictionary((ActivitiesPackageDto p) => p.Id) ?? new Dictionary<int, ActivitiesPackageDto>();
        // On an id present in both halves, the activities package wins. For example, id 5 in both
        // keeps the activities entry, while id 7 found only in triggers is added.
        return dictionary.Concat(from x in dictionary2
            where !dictionary.Keys.Contains(x.Key)
            select x).ToDictionary((KeyValuePair<int, ActivitiesPackageDto> kv) => kv.Key, (KeyValuePair<int, ActivitiesPackageDto> kv) => kv.Value);
    }

    public IEnumerable<ActivityDto> GetAllActivities()
    {
        // ActivityDto does not override Equals, so Union drops only the very same object appearing
        // in both lists. The returned objects are the ones held in the lists, so any edits to them
        // show in this DTO.
        return (ActivitiesCollection?.Activities ?? Enumerable.Empty<ActivityDto>()).Union(TriggersCollection?.Triggers ?? Enumerable.Empty<ActivityDto>()).ToArray();
    }
}
