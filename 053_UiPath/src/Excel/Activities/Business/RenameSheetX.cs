/*
 * Renames a worksheet. ExecuteAsync reads the sheet and the new name, and CheckParams rejects a
 * null sheet or a null or empty name. RenameSheetInternal then runs on a worker thread: it reaches
 * the sheet's owning workbook and renames the sheet, looking it up by its current name.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;


using UiPath.Excel.Activities.QuickHandle;
using static System.SystemExtensions;
using System.Threading;
using UiPath.Excel.Activities.Properties;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class RenameSheetX : ExcelBusinessActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.RenameSheetXFromDisplayName))]
        [RequiredArgument]
        public InArgument<ISheetRef> From { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.RenameSheetXToDisplayName))]
        [RequiredArgument]
        public InArgument<string> To { get; set; }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var worksheet = From.Get(context);
            var name = To.Get(context);

            CheckParams(worksheet, name);
            await Task.Run(() => RenameSheetInternal(worksheet, name), cancellationToken);
            return _ => { };
        }

        /// <summary>
        /// Both checks throw ArgumentNullException, with the matching argument's display-name
        /// resource as the message.
        /// </summary>
        internal static void CheckParams(ISheetRef sheet, string name)
        {
            if (sheet == null)
                throw new ArgumentNullException(UiPath.Excel.Activities.Properties.UiPath_Excel_Activities.RenameSheetXFromDisplayName);

            if (name.IsNullOrEmpty())
                throw new ArgumentNullException(UiPath.Excel.Activities.Properties.UiPath_Excel_Activities.RenameSheetXToDisplayName);
        }

        internal static void RenameSheetInternal(ISheetRef sheet, string name)
        {
            var workbook = sheet.AsInternal().Parent.GetWorkbook();
            // The rename is keyed by the sheet's current name string, not by the handle itself.
            workbook.RenameSheet(sheet.Name, name);
        }
    }
}
