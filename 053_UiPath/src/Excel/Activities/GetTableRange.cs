/*
 * Looks up the address of a named table and writes it to the Range output. PrepareBeginExecute
 * caches the table name. ExecuteAsync resolves the address on a background task, and SetResult
 * stores the returned string.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities
{
    [ToolboxItemFilter("Development")]
    public class GetTableRange : WorkbookActivity<string>
    {
        // In designer
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.TableNameDisplayName))]
        [RequiredArgument]
        public InArgument<string> TableName { get; set; }

        /// <summary>
        /// A plain design-time bool rather than an InArgument, so ExecuteAsync can read it directly
        /// without the context.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.IsPivotDisplayName))]
        public bool IsPivot { get; set; }

        [LocalizedCategory(nameof(Resources.Output))]
        [LocalizedDisplayName(nameof(Resources.RangeDisplayName))]
        public OutArgument<string> Range { get; set; }

        // Variables
        string _table;

        public GetTableRange()
        {
        }

        protected override Task<string> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            return Task.Run(() =>
            {
                return GetTableRangeInternal(workbook, _table, IsPivot);
            });
        }

        protected override void SetResult(AsyncCodeActivityContext context, string result)
        {
            Range.Set(context, result);
        }

        /// <summary>
        /// IsPivot decides whether the lookup searches pivot tables (GetPivotTableRange) or
        /// ordinary tables (GetTableRange).
        /// </summary>
        internal static string GetTableRangeInternal(Workbook workbook, string tableName, bool isPivot)
        {
            if (isPivot)
            {
                return workbook.GetPivotTableRange(tableName);
            }

            return workbook.GetTableRange(tableName);
        }

        protected override void PrepareBeginExecute(AsyncCodeActivityContext context)
        {
            _table = this.TableName.Get(context);
        }
    }
}
