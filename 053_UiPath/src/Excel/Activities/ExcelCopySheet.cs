using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Copy the current worksheet to another workbook and save the workbook
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelCopySheet : ExcelInteropActivity<bool>
    {
        /// <summary>
        /// The path to the destination workbook
        /// </summary>
        [LocalizedCategory("Destination")]
        [LocalizedDisplayName("DestinationFilePathDisplayName")]
        public InArgument<string> DestinationFilePath { get; set; }

        /// <summary>
        /// The name of the sheet where to put the copied content
        /// </summary>
        [LocalizedCategory("Destination")]
        [LocalizedDisplayName("DestinationSheetNameDisplayName")]
        public InArgument<string> DestinationSheetName { get; set; }

        /// <summary>
        /// Neither argument is checked here; null or empty values go straight to CopySheet.
        /// </summary>
        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var destinationFile = DestinationFilePath.Get(context);
            var destinationSheet = DestinationSheetName.Get(context);

            // The Excel call runs on a pool thread so the workflow thread is not blocked.
            return Task.Run(() =>
            {
                workbook.CopySheet(destinationFile, destinationSheet);
                return true;
            });
        }

        /// <summary>
        /// No output; the bool result is ignored.
        /// </summary>
        protected override void SetResult(AsyncCodeActivityContext context, bool result)
        {
        }
    }
}
