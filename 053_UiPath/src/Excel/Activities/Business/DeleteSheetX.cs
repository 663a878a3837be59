/*
 * Deletes one worksheet, by name, from the workbook it belongs to. ExecuteAsync first checks that
 * a sheet reference was supplied, then runs the deletion on a worker thread.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern"), ToolboxItemFilter("Business")]
    public class DeleteSheetX : ExcelBusinessActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("DeleteSheetXSheetDisplayName")]
        [RequiredArgument]
        public InArgument<ISheetRef> Sheet { get; set; }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var worksheet = Sheet.Get(context);
            CheckParams(worksheet);

            await Task.Run(() =>
            {
                DeleteSheetInternal(worksheet);
            }, cancellationToken);

            return _ => { };
        }

        /// <summary>
        /// Only null is rejected. The single-string ArgumentNullException constructor takes a
        /// parameter name, so the localized display name is reported as that name.
        /// </summary>
        internal static void CheckParams(ISheetRef worksheet)
        {
            if (worksheet == null)
            {
                throw new ArgumentNullException(UiPath_Excel_Activities.DeleteSheetXSheetDisplayName);
            }
        }

        internal static void DeleteSheetInternal(ISheetRef worksheet)
        {
            // The sheet is identified only by its Name within the workbook reached through the
            // reference's parent.
            worksheet.AsInternal().Parent.GetWorkbook().DeleteSheet(worksheet.Name);
        }
    }
}
