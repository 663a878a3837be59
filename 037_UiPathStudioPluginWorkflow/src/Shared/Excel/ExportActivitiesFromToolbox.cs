using System.Data;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Toolbox;

namespace UiPath.Studio.Plugin.Workflow.Shared.Excel
{
    /// <summary>
    /// Writes the activities under a node of the activities panel (the installed ones) to a workbook: one
    /// row per activity, with its name, category, class, package and description.
    /// </summary>
    public static class ExportActivitiesFromToolbox
    {
        public const string SheetName = "Activities";

        public static Task Export(IExcelService excelService, TreeNodeViewModel<ToolboxItemModel> rootNode, string filePath)
        {
            var table = new DataTable(SheetName);
            table.Columns.Add("Name");
            table.Columns.Add("Category");
            table.Columns.Add("ClassName");
            table.Columns.Add("Package");
            table.Columns.Add("PackageVersion");
            table.Columns.Add("Description");

            var activities = rootNode?.GetAllChildren().Select(node => node.Model).OfType<ActivityModel>() ?? Enumerable.Empty<ActivityModel>();
            foreach (var activity in activities)
            {
                table.Rows.Add(activity.Name, activity.CategoryPath, activity.ClassName, activity.PackageDisplayNameOrDefault, activity.PackageVersion, activity.Description);
            }

            return Task.Run(() => excelService.WriteDataToExcelFile(filePath, table));
        }
    }
}
