/*
 * Writes text into one cell of a sheet. PrepareBeginExecute copies Cell and Text into fields
 * before the base class clones the activity. ExecuteAsync then writes on a thread-pool task, whose
 * true result only marks completion since SetResult has nothing to set.
 */
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;

namespace UiPath.Excel.Activities
{
    [ToolboxItemFilter("Development")]
    public class WriteCell : WorkbookActivity<bool>
    {
        /// <summary>
        /// Both fields are filled on the workflow thread and read on the pool thread through the
        /// clone.
        /// </summary>
        private string _cell;
        private string _text;

        [LocalizedCategory("Destination")]
        [LocalizedDisplayName("CellDisplayName")]
        [RequiredArgument]
        [DefaultValue("A1")]
        public InArgument<string> Cell { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("TextDisplayName")]
        [RequiredArgument]
        public InArgument<string> Text { get; set; }

        /// <summary>
        /// The base SheetName is redeclared only to change its designer category. Reads and writes
        /// go to the base property, so BeginExecute sees the same argument.
        /// </summary>
        [LocalizedCategory("Destination")]
        [LocalizedDisplayName("SheetNameDisplayName")]
        [RequiredArgument]
        [DefaultValue("Sheet1")]
        public new InArgument<string> SheetName { get => base.SheetName; set => base.SheetName = value; }

        public WriteCell()
        {
            // With this set, creation is allowed both when the workbook is constructed and when
            // SetSheet selects the sheet.
            CreateNew = true;
        }

        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            return Task.Run(() =>
            {
                // The cell address is passed on unchecked, and an empty address is left to the
                // workbook.
                WriteCellInternal(workbook, _cell, _text);
                return true;
            });
        }

        protected override void SetResult(AsyncCodeActivityContext context, bool result)
        {
        }

        internal static void WriteCellInternal(Workbook workbook, string cell, string text)
        {
            workbook.WriteCell(cell, text);
        }

        protected override void PrepareBeginExecute(AsyncCodeActivityContext context)
        {
            _cell = Cell.Get(context);
            _text = Text.Get(context);
        }
    }
}
