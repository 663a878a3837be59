/*
 * Copies a worksheet under a new name within its own workbook. The constructor presets the new
 * name from a localized default. ExecuteAsync reads and checks both arguments, then runs
 * DuplicateSheetInternal on a worker thread, which calls CopySheet on the workbook.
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
    public class DuplicateSheetX : ExcelBusinessActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("DuplicateSheetXSheetToDuplicateDisplayName")]
        [RequiredArgument]
        public InArgument<ISheetRef> SheetToDuplicate { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("DuplicateSheetXNewSheetNameDisplayName")]
        [RequiredArgument]
        public InArgument<string> NewSheetName { get; set; }

        public DuplicateSheetX()
        {
           //default values
           NewSheetName = new InArgument<string>(UiPath_Excel_Activities.DuplicateSheetXDefaultNewSheetName);
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var worksheet = SheetToDuplicate.Get(context);

            var name = NewSheetName.Get(context);
            CheckParams(worksheet, name);

            await Task.Run(() =>
            {
                DuplicateSheetInternal(worksheet, name);
            }, cancellationToken);

            return _ => { };
        }

        /// <summary>
        /// A null sheet, or a null or empty name, throws. As with the single-string
        /// ArgumentNullException constructor, the localized display name is passed as the parameter
        /// name.
        /// </summary>
        internal static void CheckParams(ISheetRef worksheet, string newSheetName)
        {
            if (worksheet == null)
            {
                throw new ArgumentNullException(UiPath_Excel_Activities.DuplicateSheetXSheetToDuplicateDisplayName);
            }

            if (newSheetName.IsNullOrEmpty())
            {
                throw new ArgumentNullException(UiPath_Excel_Activities.DuplicateSheetXNewSheetNameDisplayName);
            }
        }

        internal static void DuplicateSheetInternal(ISheetRef worksheet, string newSheetName)
        {
            // The source sheet's own name is passed both as the sheet to copy and as insertBefore.
            worksheet.AsInternal().Parent.GetWorkbook().CopySheet(worksheet.Name, newSheetName, insertBefore: worksheet.Name);
        }
    }
}
