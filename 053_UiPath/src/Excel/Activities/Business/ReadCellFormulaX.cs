/*
 * Reads the formula of a single cell and outputs it as a string. CheckParams validates the cell
 * reference first. ReadCellFormulaInternal then runs on a worker task, and the resulting string is
 * written to SaveTo in the resume callback.
 */
using System;
using System.ComponentModel;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class ReadCellFormulaX : ExcelBusinessActivity
    {
        [LocalizedCategory("Input"), LocalizedDisplayName(nameof(Resources.ReadCellFormulaX_CellDisplayName))]
        [RequiredArgument]
        public InArgument<IReadCellRef> Cell { get; set; }

        [LocalizedCategory("Output"), LocalizedDisplayName(nameof(Resources.ReadCellFormulaX_SaveToDisplayName))]
        public OutArgument<string> SaveTo { get; set; }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var cell = Cell.Get(context);
            CheckParams(cell);

            object retrievedValue = null;
            await Task.Run(() =>
            {
                retrievedValue =
                    ReadCellFormulaInternal(cell);
            }, cancellationToken);

            return (resumeContext) =>
            {
                SaveTo.Set(resumeContext, retrievedValue);
            };
        }

        internal static void CheckParams(IReadCellRef cell)
        {
            if (!ExcelActivityArgumentHelper.IsValidExcelCellRef(cell))
            {
                throw new ArgumentNullException(string.Format(Resources.CellArgumentInvalid, Resources.Cell));
            }
        }

        internal static string ReadCellFormulaInternal(IReadCellRef cell)
        {
            string retrievedValue = null;
            // Only a cell reference that is itself an ExcelValue yields text. Any other reference
            // leaves the result null.
            if (cell is ExcelValue excelValue)
            {
                var formula = excelValue?.Formula;
                // A stored formula gets a leading equals sign, so SUM(A1:A3) becomes =SUM(A1:A3).
                // A cell without a formula gives an empty string, not null.
                retrievedValue = formula.IsNullOrEmpty() ? "" : "=" + formula;
            }
            return retrievedValue;
        }
    }
}
