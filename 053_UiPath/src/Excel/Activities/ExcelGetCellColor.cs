/*
 * Reads the color of one cell from the workbook on a pool thread and writes it to the Color
 * output. The cell defaults to A1 and the sheet to the default sheet name.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;


namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Get the color of a cell from an Excel worksheet
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelGetCellColor : ExcelInteropActivity<Color>
    {
        /// <summary>
        /// These defaults mean a newly added activity already points at a concrete cell and sheet
        /// without any input from the user.
        /// </summary>
        public ExcelGetCellColor()
        {
            Cell = new InArgument<string>("A1");
            SheetName = new InArgument<string>(DefaultSheetName);
        }

        /// <summary>
        /// The cell from which to extract the color
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("CellDisplayName")]
        [RequiredArgument]
        public InArgument<string> Cell { get; set; }

        /// <summary>
        /// The color of the given cell
        /// </summary>
        [LocalizedCategory("Output")]
        [LocalizedDisplayName("ColorDisplayName")]
        [LocalizedDescription("ColorDescription")]
        public OutArgument<Color> Color { get; set; }

        protected override Task<Color> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var cell = Cell.Get(context);

            // Null or empty cell text is rejected synchronously. The localized invalid-argument
            // message is filled in with the localized name of the Cell field.
            if (string.IsNullOrEmpty(cell))
            {
                throw new ArgumentException(string.Format(UiPath_Excel_Activities.CellArgumentInvalid, UiPath_Excel_Activities.Cell));
            }

            return Task.Run(() => workbook.GetCellColor(cell));
        }

        protected override void SetResult(AsyncCodeActivityContext context, Color result)
        {
            // Inside this class, Color names both the output property and the System.Drawing type.
            // Member access here binds to the property, which receives the value the task
            // produced.
            Color.Set(context, result);
        }
    }
}
