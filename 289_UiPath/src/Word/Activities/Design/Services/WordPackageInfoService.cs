/*
 * Registers one activity category for the Word activities, with its color, label and description
 * taken from resources.
 */
using System.Collections.Generic;

using UiPath.Activities.Contracts.Services;
using UiPath.Word.Activities.Design.Properties;

namespace UiPath.Word.Activities.Design.Services
{
    internal class WordPackageInfoService : PackageInfoService
    {
        private static readonly IEnumerable<ActivityCategory> Categories = new List<ActivityCategory>()
        {
            new ActivityCategory()
            {
                // The Id joins the assembly's full name with the category ID resource, so it
                // changes whenever the assembly's name or version changes.
                Color = "#446CBB",
                Id = $"{typeof(WordPackageInfoService).Assembly.FullName}/{UiPath_Word_Activities_Design.WordActivityCategoryID}",
                Description = UiPath_Word_Activities_Design.WordActivityCategoryDescription,
                IconBrushUri = null,
                Label = UiPath_Word_Activities_Design.WordActivityCategoryLabel
            }
        };

        public override IEnumerable<ActivityCategory> ActivityCategories => Categories;
    }
}
