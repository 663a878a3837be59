/*
 * Describes the single activity category used for PowerPoint activities, with a fixed colour and
 * localized label and description.
 */
using System.Collections.Generic;
using UiPath.Activities.Contracts.Services;
using Resources = UiPath.Presentations.Activities.Design.Properties.UiPath_Presentations_Activities_Design;

namespace UiPath.Presentations.Activities.Design.Services
{
    internal class PowerPointPackageInfoService : PackageInfoService
    {
        public override IEnumerable<ActivityCategory> ActivityCategories => Categories;
        /// <summary>
        /// A static list built once and shared by every instance of the service.
        /// </summary>
        private static readonly IEnumerable<ActivityCategory> Categories = new List<ActivityCategory>
        {
            new ActivityCategory
            {
                // Prefixing the id with the assembly's full name keeps it distinct from category
                // ids defined in other assemblies.
                Color = "#B35037",
                Id = $"{typeof(PowerPointPackageInfoService).Assembly.FullName}/{Resources.PowerPointActivityCategoryId}",
                Description = Resources.PowerPointActivityCategoryDescription,
                IconBrushUri = null,
                Label = Resources.PowerPointActivityCategoryLabel
            }
        };
    }
}
