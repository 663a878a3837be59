/*
 * Holds the activities and triggers of one package.
 */
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Studio.Workflow.ProjectActivities.TypeCache.Models
{
    public sealed class PackageActivitiesDto
    {
        public List<ActivityDto> Activities { get; set; }
        public List<ActivityDto> Triggers { get; set; }

        /// <summary>
        /// A null list counts as empty; Union keeps each distinct entry once, activities first,
        /// then triggers.
        /// </summary>
        public ActivityDto[] GetAllActivities() => (this.Activities ?? Enumerable.Empty<ActivityDto>()).Union(this.Triggers ?? Enumerable.Empty<ActivityDto>()).ToArray();
    }
}
