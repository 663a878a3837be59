using System;
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;


namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Create a pivot table for a given data source
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelCreatePivotTable : ExcelInteropActivity<bool>
    {
        /// <summary>
        /// The name of the data source from which to create the pivot table
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("SourceTableNameDisplayName")]
        [LocalizedDescription("SourceTableNameDescription")]
        [RequiredArgument]
        public InArgument<string> SourceTableName { get; set; }

        /// <summary>
        /// The top left cell where to create the pivot table
        /// </summary>
        [LocalizedCategory("Destination")]
        [LocalizedDisplayName("RangeDisplayName")]
        [LocalizedDescription("PivotTableDestinationDescription")]
        [RequiredArgument]
        public InArgument<string> Range { get; set; }

        /// <summary>
        /// The name of the pivot table
        /// </summary>
        [LocalizedCategory("Destination")]
        [LocalizedDisplayName("TableNameDisplayName")]
        [LocalizedDescription("TableNameDescription")]
        [RequiredArgument]
        public InArgument<string> TableName { get; set; }

        /// <summary>
        /// CreateNew is set on by default for this activity, so the workbook is created when its
        /// file is missing.
        /// </summary>
        public ExcelCreatePivotTable()
        {
            CreateNew = true;
        }

        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var sourceTableName = SourceTableName.Get(context);
            var destination = Range.Get(context);
            var tableName = TableName.Get(context);

            // The destination is checked before the table names, so when both are empty the range
            // error is the one reported.
            if (string.IsNullOrEmpty(destination))
            {
                throw new ArgumentException(UiPath_Excel_Activities.InvalidRangeException);
            }

            // One message covers both names, so the error does not say which of them is empty.
            if (string.IsNullOrEmpty(sourceTableName) || string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException(UiPath_Excel_Activities.TableNameException);
            }

            return Task.Run(() =>
            {
                workbook.CreatePivotTable(sourceTableName, destination, tableName);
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
