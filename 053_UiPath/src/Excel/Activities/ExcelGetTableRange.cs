using System;
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;


namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Get the range of an existing table
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelGetTableRange : ExcelInteropActivity<string>
    {
        /// <summary>
        /// The sheet starts at the default name, as in the other table activities.
        /// </summary>
        public ExcelGetTableRange()
        {
            SheetName = new InArgument<string>(DefaultSheetName);
        }

        /// <summary>
        /// The name of the table
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("TableNameDisplayName")]
        [RequiredArgument]
        public InArgument<string> TableName { get; set; }

        /// <summary>
        /// Whether this range is a pivot table's range
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName("IsPivotDisplayName")]
        public bool IsPivot { get; set; }

        /// <summary>
        /// The requested range
        /// </summary>
        [LocalizedCategory("Output")]
        [LocalizedDisplayName("RangeDisplayName")]
        public OutArgument<string> Range { get; set; }

        protected override Task<string> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var table = TableName.Get(context);

            // IsPivot picks between pivot tables and ordinary tables; a name of the other kind is
            // not tried as a fallback.
            return Task.Run(() => IsPivot ? workbook.GetPivotTableRange(table) : workbook.GetTableRange(table));
        }

        /// <summary>
        /// The range address found is written to the Range output.
        /// </summary>
        protected override void SetResult(AsyncCodeActivityContext context, string result)
        {
            Range.Set(context, result);
        }
    }
}
