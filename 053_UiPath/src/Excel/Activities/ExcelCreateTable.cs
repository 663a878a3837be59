/*
 * Turns a range of the workbook into a named table. An empty range or table name is refused before
 * the workbook's CreateTable call runs on a pool thread.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;


namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Create a Excel table from a selected range
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelCreateTable : ExcelInteropActivity<bool>
    {
        /// <summary>
        /// The range where to create the table
        /// </summary>
        [LocalizedCategory("Destination")]
        [LocalizedDisplayName("RangeDisplayName")]
        [LocalizedDescription("TableRangeDescription")]
        [RequiredArgument]
        public InArgument<string> Range { get; set; }

        /// <summary>
        /// The name of the table
        /// </summary>
        [LocalizedCategory("Destination")]
        [LocalizedDisplayName("TableNameDisplayName")]
        [LocalizedDescription("TableNameDescription")]
        [RequiredArgument]
        public InArgument<string> TableName { get; set; }

        /// <summary>
        /// The range is checked before the name, so when both are empty the invalid-range message
        /// is the one thrown. Both throws happen synchronously from this method, not inside the
        /// task. Whitespace-only values pass IsNullOrEmpty and reach CreateTable.
        /// </summary>
        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var range = Range.Get(context);
            var tableName = TableName.Get(context);

            if (string.IsNullOrEmpty(range))
            {
                throw new ArgumentException(UiPath_Excel_Activities.InvalidRangeException);
            }

            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException(UiPath_Excel_Activities.TableNameException);
            }

            return Task.Run(() =>
            {
                workbook.CreateTable(range, tableName);
                return true;
            });
        }

        /// <summary>
        /// No output argument exists, so the true completion value is ignored.
        /// </summary>
        protected override void SetResult(AsyncCodeActivityContext context, bool result)
        {
        }
    }
}
