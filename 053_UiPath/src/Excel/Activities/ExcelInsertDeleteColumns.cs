using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Adds or removes columns of the scope's sheet: NoColumns columns at Position, added or removed as
    /// ChangeMode says.
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelInsertDeleteColumns : ExcelInteropActivity<bool>
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("PositionDisplayName")]
        [LocalizedDescription("PositionDescription")]
        [RequiredArgument]
        public InArgument<int> Position { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("NoColumnsDisplayName")]
        [LocalizedDescription("NoColumnsDescription")]
        [RequiredArgument]
        public InArgument<int> NoColumns { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("ChangeModeDisplayName")]
        [LocalizedDescription("ChangeModeDescription")]
        public ChangeMode ChangeMode { get; set; }

        public ExcelInsertDeleteColumns()
        {
            SheetName = new InArgument<string>(DefaultSheetName);
        }

        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var position = Position.Get(context);
            var count = NoColumns.Get(context);
            var add = ChangeMode == ChangeMode.Add;
            return Task.Run(() =>
            {
                workbook.AddRemoveColumns(position, count, add);
                return true;
            });
        }

        protected override void SetResult(AsyncCodeActivityContext context, bool result)
        {
        }
    }
}
