using System;
using System.Activities;
using System.Activities.Validation;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;
using Constants = UiPath.Excel.Activities.Constants;

namespace UiPath.Excel.Activities.Business
{
    /// <summary>
    ///     Copies a specified Chart reference to the clipboard or saves it as a picture.
    /// </summary>
    [ToolboxItemFilter(Constants.BusinessCategory)]
    [ToolboxItemFilter(Constants.ModernCategory)]
    public class CopyChartToClipboardX : ExcelBusinessActivity
    {
        #region Properties

        /// <summary>
        ///     Which ChartRef to crop and place into the clipboard.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.CopyChartToClipboard_ChartDisplayName))]
        [RequiredArgument]
        public InArgument<IChartRef> Chart { get; set; }

        /// <summary>
        ///     Whether to copy the chart to the clipboard or save it as a picture.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.CopyChartToClipboard_ActionDisplayName))]
        public ExcelChartAction Action { get; set; }

        /// <summary>
        ///     Where to save the cropped chart.
        ///     This path is required, if the Action is set to SaveAsPicture mode.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.CopyChartToClipboard_FilePath))]
        public InArgument<string> FilePath { get; set; }

        /// <summary>
        ///     Whether or not to overwrite, if there should exist a destination file path with the same name.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.CopyChartToClipboard_ReplaceFile))]
        public bool ReplaceFile { get; set; } = true;

        #endregion


        #region Protected Methods

        /// <summary>
        /// When saving as a picture, a missing FilePath expression is reported as a design-time
        /// error bound to that property.
        /// </summary>
        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            if (Action == ExcelChartAction.SaveAsPicture)
            {
                if (FilePath?.Expression == null)
                {
                    var validationError = new ValidationError(Resources.CopyChartToClipboard_PathMissingError, false, nameof(FilePath));
                    metadata.AddValidationError(validationError);
                }
            }
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // Inputs
            var chart = Chart.Get(context);
            // The path is only resolved in SaveAsPicture mode; in copy mode it stays null and is
            // not used.
            string fullFilePath = null;
            if (Action == ExcelChartAction.SaveAsPicture)
            {
                var filePath = FilePath.Get(context);
                CheckParams(Action, filePath, out fullFilePath);
            }

            // Execute
            await Task.Run(() => GetChartInternal(chart, Action, fullFilePath, ReplaceFile), cancellationToken);

            // Outputs
            return (asyncCodeActivityContext) => { };
        }

        #endregion


        #region Internal Methods

        /// <summary>
        /// Turns filePath into an absolute path. A null name, a missing folder and invalid
        /// characters each fail with their own message.
        /// </summary>
        internal static void CheckParams(ExcelChartAction action, string filePath, out string fullPath)
        {
            fullPath = null;
            
            if (action == ExcelChartAction.SaveAsPicture)
            {
                fullPath = filePath.GetValidAbsolutePath(Resources.CopyChartToClipboardX_FileNameCannotBeNull, Resources.CopyChartToClipboardX_FolderDoesNotExist, Resources.InvalidCharactersInPath_Exception);
            }
        }

        /// <summary>
        /// Any action other than Copy is treated as SaveAsPicture, and replaceFile decides whether
        /// an existing file is overwritten.
        /// </summary>
        internal static void GetChartInternal(IChartRef chart, ExcelChartAction action, string filePath, bool replaceFile)
        {
            var workbook = chart.AsInternal().Parent.GetWorkbook();
            if (action == ExcelChartAction.CopyToClipboard)
            {
                workbook.ChartOperations.CopyToClipboard(chart.ParentSheet, chart.ChartInfo.Name);
            }
            else
            {
                workbook.ChartOperations.SaveAsPicture(chart.ParentSheet, chart.ChartInfo.Name, filePath, replaceFile);
            }
        }

        #endregion
    }
}
