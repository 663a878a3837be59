using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Adds or removes rows of the scope's sheet: NoRows rows at Position, added or removed as
    /// ChangeMode says.
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelInsertDeleteRows : ExcelInteropActivity<bool>
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("PositionDisplayName")]
        [LocalizedDescription("PositionDescription")]
        [RequiredArgument]
        public InArgument<int> Position { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("NoRowsDisplayName")]
        [LocalizedDescription("NoRowsDescription")]
        [RequiredArgument]
        public InArgument<int> NoRows { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("ChangeModeDisplayName")]
        [LocalizedDescription("ChangeModeDescription")]
        public ChangeMode ChangeMode { get; set; }

        public ExcelInsertDeleteRows()
        {
            SheetName = new InArgument<string>(DefaultSheetName);
        }

        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var position = Position.Get(context);
            var count = NoRows.Get(context);
            var add = ChangeMode == ChangeMode.Add;
            return Task.Run(() =>
            {
                workbook.AddRemoveRows(position, count, add);
                return true;
            });
        }

        protected override void SetResult(AsyncCodeActivityContext context, bool result)
        {
        }
    }
}
