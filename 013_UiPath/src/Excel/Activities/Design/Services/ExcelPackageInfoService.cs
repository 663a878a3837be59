using System.Collections.Generic;
using UiPath.Activities.Contracts.Services;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design.Services
{
    internal class ExcelPackageInfoService : PackageInfoService
    {
        /// <summary>
        /// Built once and shared by all instances. It holds two categories, one for Excel and one
        /// for CSV activities, with localized labels and descriptions.
        /// </summary>
        private static readonly IEnumerable<ActivityCategory> Categories =
            new List<ActivityCategory>
            {
                new ActivityCategory
                {
                    // The Id prefixes the assembly's full name, including its version, to the
                    // category key, so ids differ between assembly builds.
                    Color = "#008575",
                    Id = $"{typeof(ExcelPackageInfoService).Assembly.FullName}/{UiPath_Excel_Activities_Design.ExcelActivityCategoryId}",
                    Description = UiPath_Excel_Activities_Design.ExcelActivityCategoryDescription,
                    IconBrushUri = null,
                    Label = UiPath_Excel_Activities_Design.ExcelActivityCategoryLabel
                },
                new ActivityCategory
                {
                    Color = "#1FA384",
                    Id = $"{typeof(ExcelPackageInfoService).Assembly.FullName}/{UiPath_Excel_Activities_Design.CsvActivityCategoryId}",
                    Description = UiPath_Excel_Activities_Design.CsvActivityCategoryDescription,
                    IconBrushUri = null,
                    Label = UiPath_Excel_Activities_Design.CsvActivityCategoryLabel
                }
            };

        public override IEnumerable<ActivityCategory> ActivityCategories => Categories;
    }
}
