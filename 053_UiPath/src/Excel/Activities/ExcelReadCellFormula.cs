using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Reads the formula of a cell of the scope's workbook, as the workbook activity ReadCellFormula does.
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelReadCellFormula : ExcelInteropActivity<string>
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("CellDisplayName")]
        [RequiredArgument]
        public InArgument<string> Cell { get; set; }

        [LocalizedCategory("Output")]
        [LocalizedDisplayName("FormulaDisplayName")]
        public OutArgument<string> Formula { get; set; }

        public ExcelReadCellFormula()
        {
            Cell = new InArgument<string>("A1");
            SheetName = new InArgument<string>(DefaultSheetName);
        }

        protected override Task<string> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var cell = Cell.Get(context);
            ReadCellFormula.CheckParams(cell);
            return Task.Run(() => ReadCellFormula.ReadCellFormulaInternal(workbook, cell));
        }

        protected override void SetResult(AsyncCodeActivityContext context, string result)
        {
            Formula.Set(context, result);
        }
    }
}
