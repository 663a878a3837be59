/*
 * Turns a cell range into a named table as a workflow activity. PrepareBeginExecute caches the
 * Range and TableName arguments. ExecuteAsync rejects a null or empty value for either one, then
 * runs Workbook.CreateTable on a background task. The bool result is always true and is ignored by
 * SetResult.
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
    public class CreateTable : WorkbookActivity<bool>
    {
        // In designer
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.RangeDisplayName))]
        [RequiredArgument]
        public InArgument<string> Range { get; set; }

        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.TableNameDisplayName))]
        [RequiredArgument]
        public InArgument<string> TableName { get; set; }

        // Variables
        string _range;
        string _tableName;

        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            // Both checks run synchronously, before the task, so the workbook is never touched
            // when an input is missing.
            if (string.IsNullOrEmpty(_range))
            {
                throw new ArgumentNullException(Resources.InvalidRangeException);
            }

            if (string.IsNullOrEmpty(_tableName))
            {
                throw new ArgumentNullException(Resources.TableNameException);
            }

            return Task.Run(() =>
            {
                workbook.CreateTable(_range, _tableName);
                return true;
            });
        }

        protected override void PrepareBeginExecute(AsyncCodeActivityContext context)
        {
            _range = Range.Get(context);
            _tableName = TableName.Get(context);
        }

        protected override void SetResult(AsyncCodeActivityContext context, bool result)
        {
        }
    }
}
