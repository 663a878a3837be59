/*
 * Creates a pivot table in the workbook from a named source table as a workflow activity.
 * PrepareBeginExecute copies the three string arguments into fields. ExecuteAsync checks the
 * destination range and the source table name, then calls Workbook.CreatePivotTable on a
 * background task. The class is marked not browsable, and its bool result is always true and is
 * dropped by SetResult.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities
{
    [ToolboxItemFilter("Development")]
    [Browsable(false)]
    public class CreatePivotTable : WorkbookActivity<bool>
    {
        // In designer
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.SourceTableNameDisplayName))]
        [RequiredArgument]
        public InArgument<string> SourceTableName { get; set; }

        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.RangeDisplayName))]
        [RequiredArgument]
        public InArgument<string> Range { get; set; }

        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.TableNameDisplayName))]
        [RequiredArgument]
        public InArgument<string> TableName { get; set; }

        // Variables
        string _sourceTableName;
        /// <summary>
        /// Holds the value of the Range argument, which is the place where the pivot table is
        /// created.
        /// </summary>
        string _destination;
        string _tableName;

        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            // The checks run before any task starts, so a null or empty range or source name fails
            // the activity at once. The new table's name is not checked here.
            if (string.IsNullOrEmpty(_destination))
            {
                throw new ArgumentException(Resources.InvalidRangeException);
            }

            if (string.IsNullOrEmpty(_sourceTableName))
            {
                throw new ArgumentException(Resources.TableNameException);
            }

            return Task.Run(() =>
            {
                workbook.CreatePivotTable(_sourceTableName, _destination, _tableName);
                return true;
            });
        }

        protected override void PrepareBeginExecute(AsyncCodeActivityContext context)
        {
            _sourceTableName = SourceTableName.Get(context);
            _destination = Range.Get(context);
            _tableName = TableName.Get(context);
        }

        protected override void SetResult(AsyncCodeActivityContext context, bool result)
        {
        }
    }
}
