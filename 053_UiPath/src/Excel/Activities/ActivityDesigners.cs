#if NETFRAMEWORK
using System.Activities.Presentation;

namespace UiPath.Excel.Activities
{
    // The designers that the classic activities name in their Designer attribute: the plain
    // activity designer, which shows the activity's title and icon; its properties are edited in
    // the property grid.

    public class ExcelWriteRangeDesigner : ActivityDesigner
    {
    }

    public class InvokeVBADesigner : ActivityDesigner
    {
    }

    public class ExcelSetRangeColorDesigner : ActivityDesigner
    {
    }

    public class ExcelSortTableDesigner : ActivityDesigner
    {
    }

    public class ExcelWriteCellDesigner : ActivityDesigner
    {
    }

    public class ExcelSaveWorkbookDesigner : ActivityDesigner
    {
    }

    public class ExcelSelectRangeDesigner : ActivityDesigner
    {
    }

    public class ExecuteMacroDesigner : ActivityDesigner
    {
    }
}
#endif
