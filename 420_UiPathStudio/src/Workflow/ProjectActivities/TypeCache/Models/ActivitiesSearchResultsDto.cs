/*
 * Combines an activities result and a triggers result, either of which may be null, into one
 * package lookup and one activity sequence.
 */
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Studio.Workflow.ProjectActivities.TypeCache.Models
{
    public sealed class ActivitiesSearchResultsDto
    {
        public ActivitiesSearchResultDto? ActivitiesCollection { get; set; }
        public TriggersSearchResultDto? TriggersCollection { get; set; }

        /// <summary>
        /// Merges packages by Id, and the activities entry wins on a shared Id: activity packages
        /// {1,2} and trigger packages {2,3} give keys 1, 2 and 3, with 2 taken from activities. A
        /// repeated Id inside one list makes ToDictionary throw.
        /// </summary>
        public Dictionary<int, ActivitiesPackageDto> GetPackagesDictionary()
        {
            var activitiesPackages = ActivitiesCollection?.Packages?.ToDictionary(p => p.Id) ?? new Dictionary<int, ActivitiesPackageDto>();
            var triggersPackages = TriggersCollection?.Packages?.ToDictionary(p => p.Id) ?? new Dictionary<int, ActivitiesPackageDto>();

            return activitiesPackages
                .Concat(triggersPackages.Where(x => !activitiesPackages.Keys.Contains(x.Key)))
                .ToDictionary(kv => kv.Key, kv => kv.Value);
        }

        /// <summary>
        /// Missing lists count as empty; Union keeps the first occurrence of each entry, so an
        /// object found in both lists appears once, and the result is copied to an array.
        /// </summary>
        public IEnumerable<ActivityDto> GetAllActivities() =>
            (ActivitiesCollection?.Activities ?? Enumerable.Empty<ActivityDto>())
                .Union(TriggersCollection?.Triggers ?? Enumerable.Empty<ActivityDto>())
                .ToArray();
    }
}
