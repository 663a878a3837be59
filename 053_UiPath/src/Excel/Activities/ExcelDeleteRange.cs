using System;
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;


namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Delete a range of cells from a worksheet
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelDeleteRange : ExcelInteropActivity<bool>
    {
        /// <summary>
        /// The range to delete
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("RangeDisplayName")]
        [RequiredArgument]
        public InArgument<string> Range { get; set; }

        /// <summary>
        /// Whether to shift cells when deleting the range
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName("ShiftCellsDisplayName")]
        public bool ShiftCells { get; set; }

        /// <summary>
        /// The direction in which to shift cells
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName("ShiftOptionDisplayName")]
        public ShiftOption ShiftOption { get; set; }

        /// <summary>
        /// ShiftOption is passed even when ShiftCells is false; how it is used then depends on
        /// DeleteRange.
        /// </summary>
        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var range = Range.Get(context);
            return Task.Run(() =>
            {
                workbook.DeleteRange(range, ShiftCells, ShiftOption);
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
