// Stand-in for Excel's interop object model: the objects and the members that parts 053 and 224 call on an Excel
// started through COM. Excel is a host program and is not rebuilt here; no Excel runs on this machine, so these
// are only filled by a running Excel or by a caller's own implementation.
namespace Microsoft.Office.Interop.Excel
{
    public interface Workbook
    {
    }

    public interface Workbooks
    {
    }

    public interface Worksheet
    {
    }

    public interface _Worksheet
    {
    }

    public interface _Workbook
    {
    }

    public interface Sheets
    {
    }

    public interface Range
    {
    }

    public interface Areas
    {
    }

    public interface ListObject
    {
    }

    public interface ListObjects
    {
    }

    public interface ListRow
    {
    }

    public interface ListRows
    {
    }

    public interface ListColumn
    {
    }

    public interface ListColumns
    {
    }

    public interface PivotTable
    {
    }

    public interface PivotTables
    {
    }

    public interface PivotField
    {
    }

    public interface PivotItem
    {
    }

    public interface PivotItems
    {
    }

    public interface PivotCache
    {
    }

    public interface PivotCaches
    {
    }

    public interface CubeField
    {
    }

    public interface Chart
    {
    }

    public interface ChartObject
    {
    }

    public interface ChartObjects
    {
    }

    public interface Series
    {
    }

    public interface Name
    {
    }

    public interface Names
    {
    }

    public interface Window
    {
    }

    public interface Windows
    {
    }

    public interface Pane
    {
    }

    public interface ProtectedViewWindow
    {
    }

    public interface ProtectedViewWindows
    {
    }

    public interface WorksheetFunction
    {
    }

    public interface AutoFilter
    {
    }

    public interface Sort
    {
    }

    public interface Validation
    {
    }

    public interface OLEDBConnection
    {
    }

    public interface WorkbookConnection
    {
    }

    public interface Font
    {
    }

    public interface Interior
    {
    }
}
