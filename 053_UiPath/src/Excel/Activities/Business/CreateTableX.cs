/*
 * Turns a worksheet range into an Excel table and reports the resulting name through OutTableName.
 * ExecuteAsync validates the range and the optional name, runs CreateTableInternal on a worker
 * thread, and writes the returned name in the resume callback. When a name is given,
 * ReplaceExisting decides what happens first. Either an existing table of that name is formatted
 * back to a range, or an existing table of that name causes an error.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Helpers;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern"), ToolboxItemFilter("Business")]
    public class CreateTableX : ExcelBusinessActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("InputRangeDisplayName")]
        [RequiredArgument]
        public InArgument<IReadWriteRangeRef> Range { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("HasHeadersDisplayName")]
        public bool HasHeaders { get; set; } = true;

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("CreateTableX_NewTableNameDisplayName")]
        public InArgument<string> TableName { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("CreateTableX_ReplaceExistingDisplayName")]
        [DefaultValue(true)]
        public bool ReplaceExisting { get; set; } = true;

        [LocalizedCategory("Output")]
        [LocalizedDisplayName("CreateTableX_OutTableNameDisplayName")]
        public OutArgument<string> OutTableName { get; set; }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var rangeValue = ExcelActivityArgumentHelper.GetValidRangeOrThrow(Range, context);
            // The null-conditional read allows TableName to be left unset. tableName is later
            // reassigned inside Task.Run, and the callback below reads that new value.
            var tableName = TableName?.Get(context);
            CheckParameters(tableName);

            await Task.Run(() =>
            {
                tableName = CreateTableInternal(rangeValue, HasHeaders, ReplaceExisting, tableName);
            }, cancellationToken);

            return (resumeContext) =>
            {
                OutTableName?.SetArgumentResult(resumeContext, tableName);
            };
        }

        /// <summary>
        /// Only a non-empty name is checked. A null or empty name passes unchanged to
        /// CreateTableInternal.
        /// </summary>
        internal static void CheckParameters(string tableName)
        {
            if (!tableName.IsNullOrEmpty() && !ExcelItemNameHelper.IsValidExcelName(tableName))
            {
                throw new ArgumentException(UiPath_Excel_Activities.TableNameException);
            }
        }

        internal static string CreateTableInternal(IReadWriteRangeRef rangeValue, bool hasHeaders, bool replaceExisting, string tableName)
        {
            var internalRange = rangeValue.AsInternal();
            var excelProcess = internalRange.Parent.GetWorkbook();

            // With no name, neither the replace step nor the clash check runs. With
            // ReplaceExisting set, FormatTableAsRange is called on the name without first checking
            // whether such a table exists.
            if (!tableName.IsNullOrEmpty())
            {
                if (replaceExisting)
                {
                    excelProcess.MetadataOperations.FormatTableAsRange(tableName);
                }
                else if(excelProcess.MetadataOperations.TableExistsInWorkbook(tableName))
                {
                    throw new ArgumentException(string.Format(UiPath_Excel_Activities.TableAlreadyExists, tableName));
                }
            }

            var address = rangeValue.Address;
            // A table-typed input is swapped for the address that the workbook metadata reports
            // for it.
            if (internalRange.RangeType == ExcelRangeType.Table)
            {
                var tableRange = excelProcess.MetadataOperations.GetExcelMetadataForRange(address, rangeValue.Worksheet, true);
                address = tableRange.Address;
            }

            ((Workbook)excelProcess).SetSheet(rangeValue.Worksheet);
            // SetSheet runs first so that CreateTable works on the range's worksheet. The name
            // CreateTable returns is the value written to OutTableName.
            return ((Workbook)excelProcess).CreateTable(address, tableName, hasHeaders);
        }
    }
}
