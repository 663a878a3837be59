// Stand-in for Excel's interop object model: the objects and the members that parts 053 and 224 call on an Excel
// started through COM. Excel is a host program and is not rebuilt here; no Excel runs on this machine, so these
// are only filled by a running Excel or by a caller's own implementation. Members that Excel types as a Variant
// are dynamic, as the embedded interop types make them; Excel's indexed properties (Range.Offset[...],
// Worksheet.Range[...], Range.Address[...]) are properties of small indexer types.
using System.Collections;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public interface _Application
    {
        dynamic Run(object Macro, object Arg1 = null, object Arg2 = null, object Arg3 = null, object Arg4 = null, object Arg5 = null,
            object Arg6 = null, object Arg7 = null, object Arg8 = null, object Arg9 = null, object Arg10 = null,
            object Arg11 = null, object Arg12 = null, object Arg13 = null, object Arg14 = null, object Arg15 = null,
            object Arg16 = null, object Arg17 = null, object Arg18 = null, object Arg19 = null, object Arg20 = null,
            object Arg21 = null, object Arg22 = null, object Arg23 = null, object Arg24 = null, object Arg25 = null,
            object Arg26 = null, object Arg27 = null, object Arg28 = null, object Arg29 = null, object Arg30 = null);
    }

    public partial interface Application : _Application
    {
        Application Application { get; }
        Range ActiveCell { get; }
        ProtectedViewWindow ActiveProtectedViewWindow { get; }
        Window ActiveWindow { get; }
        Workbook ActiveWorkbook { get; }
        bool AskToUpdateLinks { get; set; }
        MsoAutomationSecurity AutomationSecurity { get; set; }
        string DecimalSeparator { get; set; }
        string ThousandsSeparator { get; set; }
        bool UseSystemSeparators { get; set; }
        DefaultWebOptions DefaultWebOptions { get; }
        int Hwnd { get; }
        Indexer<object, dynamic> International { get; }
        ProtectedViewWindows ProtectedViewWindows { get; }
        bool Quitting { get; }
        bool Ready { get; }
        bool ScreenUpdating { get; set; }
        dynamic Selection { get; }
        int SheetsInNewWorkbook { get; set; }
        bool UserControl { get; set; }
        XlWindowState WindowState { get; set; }
        Windows Windows { get; }
        Workbooks Workbooks { get; }
        WorksheetFunction WorksheetFunction { get; }
        Range Intersect(Range Arg1, Range Arg2, object Arg3 = null);
    }

    public interface DefaultWebOptions
    {
        MsoEncoding Encoding { get; set; }
    }

    public interface WebOptions
    {
        MsoEncoding Encoding { get; set; }
    }

    public interface Workbooks : IEnumerable
    {
        int Count { get; }
        Workbook this[object Index] { get; }
        Workbook Add(object Template = null);
        Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null,
            object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null,
            object Editable = null, object Notify = null, object Converter = null, object AddToMru = null, object Local = null,
            object CorruptLoad = null);
    }

    public interface _Workbook
    {
        void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null);
        void SaveAs(object Filename = null, object FileFormat = null, object Password = null, object WriteResPassword = null,
            object ReadOnlyRecommended = null, object CreateBackup = null, XlSaveAsAccessMode AccessMode = XlSaveAsAccessMode.xlNoChange,
            object ConflictResolution = null, object AddToMru = null, object TextCodepage = null, object TextVisualLayout = null,
            object Local = null);
    }

    public interface Workbook : _Workbook
    {
        Application Application { get; }
        dynamic ActiveSheet { get; }
        Connections Connections { get; }
        dynamic DefaultPivotTableStyle { get; set; }
        string FullName { get; }
        string Name { get; }
        Names Names { get; }
        string Path { get; }
        bool ReadOnly { get; }
        bool Saved { get; set; }
        Sheets Sheets { get; }
        Sheets Worksheets { get; }
        Microsoft.Vbe.Interop.VBProject VBProject { get; }
        WebOptions WebOptions { get; }
        Windows Windows { get; }
        void Activate();
        void ExportAsFixedFormat(XlFixedFormatType Type, object Filename = null, object Quality = null, object IncludeDocProperties = null,
            object IgnorePrintAreas = null, object From = null, object To = null, object OpenAfterPublish = null, object FixedFormatExtClassPtr = null);
        PivotCaches PivotCaches();
        void RefreshAll();
        void Save();
    }

    public interface Sheets : IEnumerable
    {
        int Count { get; }
        dynamic this[object Index] { get; }
        dynamic Add(object Before = null, object After = null, object Count = null, object Type = null);
    }

    public interface _Worksheet
    {
        Application Application { get; }
        string Name { get; set; }
        Indexer2<object, object, Range> Range { get; }
        ChartObjects ChartObjects(object Index = null);
        dynamic PivotTables(object Index = null);
    }

    public interface Worksheet : _Worksheet
    {
        AutoFilter AutoFilter { get; }
        bool AutoFilterMode { get; set; }
        Range Cells { get; }
        Range Columns { get; }
        Range Rows { get; }
        Range UsedRange { get; }
        ListObjects ListObjects { get; }
        bool ProtectContents { get; }
        XlSheetVisibility Visible { get; set; }
        Sort Sort { get; }
        void Activate();
        void Copy(object Before = null, object After = null);
        void Paste(object Destination = null, object Link = null);
        void Delete();
        void Protect(object Password = null, object DrawingObjects = null, object Contents = null, object Scenarios = null,
            object UserInterfaceOnly = null, object AllowFormattingCells = null, object AllowFormattingColumns = null,
            object AllowFormattingRows = null, object AllowInsertingColumns = null, object AllowInsertingRows = null,
            object AllowInsertingHyperlinks = null, object AllowDeletingColumns = null, object AllowDeletingRows = null,
            object AllowSorting = null, object AllowFiltering = null, object AllowUsingPivotTables = null);
        void Unprotect(object Password = null);
        Range get_Range(object Cell1, object Cell2 = null);
    }

    /// <summary>
    /// An indexed property of Excel read with one or two arguments.
    /// </summary>
    public interface Indexer<in TIndex, out TResult>
    {
        TResult this[TIndex Index] { get; }
    }

    public interface Indexer2<in TIndex1, in TIndex2, out TResult>
    {
        TResult this[TIndex1 Index1, TIndex2 Index2 = default] { get; }
    }

    /// <summary>
    /// Excel's Address and AddressLocal: read as text, or with the reference style and the other
    /// address options as arguments.
    /// </summary>
    public sealed class RangeAddress
    {
        private readonly System.Func<object, object, XlReferenceStyle, object, object, string> _address;

        public RangeAddress(System.Func<object, object, XlReferenceStyle, object, object, string> address)
        {
            _address = address;
        }

        public string this[object RowAbsolute = null, object ColumnAbsolute = null, XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1,
            object External = null, object RelativeTo = null] => _address(RowAbsolute, ColumnAbsolute, ReferenceStyle, External, RelativeTo);

        public string Replace(string oldValue, string newValue) => ToString().Replace(oldValue, newValue);

        public override string ToString() => this[null, null, XlReferenceStyle.xlA1, null, null];

        public static implicit operator string(RangeAddress address) => address?.ToString();
    }

    public interface Range : IEnumerable
    {
        Application Application { get; }
        Worksheet Worksheet { get; }
        RangeAddress Address { get; }
        RangeAddress AddressLocal { get; }
        Areas Areas { get; }
        Range Cells { get; }
        Range Columns { get; }
        Range Rows { get; }
        Range EntireColumn { get; }
        Range EntireRow { get; }
        Range MergeArea { get; }
        Range CurrentRegion { get; }
        int Column { get; }
        int Row { get; }
        int Count { get; }
        dynamic CountLarge { get; }
        Indexer<XlDirection, Range> End { get; }
        Indexer2<object, object, Range> Offset { get; }
        Indexer2<object, object, Range> Resize { get; }
        Indexer2<object, object, Range> Range { get; }
        Indexer2<object, object, dynamic> Item { get; }
        Indexer2<object, object, dynamic> _Default { get; }
        dynamic get__Default(object RowIndex, object ColumnIndex = null);
        [System.Runtime.CompilerServices.IndexerName("Cell")]
        dynamic this[object RowIndex, object ColumnIndex = null] { get; }
        Font Font { get; }
        Interior Interior { get; }
        dynamic Formula { get; set; }
        dynamic FormulaLocal { get; set; }
        dynamic HasFormula { get; }
        dynamic Height { get; }
        dynamic Width { get; }
        dynamic Left { get; }
        dynamic Top { get; }
        dynamic Hidden { get; set; }
        dynamic HorizontalAlignment { get; set; }
        dynamic VerticalAlignment { get; set; }
        dynamic WrapText { get; set; }
        dynamic Locked { get; set; }
        dynamic MergeCells { get; set; }
        dynamic Name { get; set; }
        dynamic NumberFormat { get; set; }
        dynamic NumberFormatLocal { get; set; }
        dynamic Text { get; }
        dynamic Value { get; set; }
        dynamic Value2 { get; set; }
        ListObject ListObject { get; }
        Validation Validation { get; }
        string get_Address(object RowAbsolute = null, object ColumnAbsolute = null, XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1,
            object External = null, object RelativeTo = null);
        string get_AddressLocal(object RowAbsolute = null, object ColumnAbsolute = null, XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1,
            object External = null, object RelativeTo = null);
        dynamic get_Item(object RowIndex, object ColumnIndex = null);
        dynamic AutoFill(Range Destination, XlAutoFillType Type = XlAutoFillType.xlFillDefault);
        dynamic AutoFilter(object Field = null, object Criteria1 = null, XlAutoFilterOperator Operator = XlAutoFilterOperator.xlAnd,
            object Criteria2 = null, object VisibleDropDown = null);
        dynamic AutoFit();
        dynamic Clear();
        dynamic ClearContents();
        dynamic ClearFormats();
        dynamic Copy(object Destination = null);
        dynamic Delete(object Shift = null);
        Range Find(object What, object After = null, object LookIn = null, object LookAt = null, object SearchOrder = null,
            XlSearchDirection SearchDirection = XlSearchDirection.xlNext, object MatchCase = null, object MatchByte = null, object SearchFormat = null);
        Range FindNext(object After = null);
        dynamic Insert(object Shift = null, object CopyOrigin = null);
        dynamic PasteSpecial(XlPasteType Paste = XlPasteType.xlPasteAll, XlPasteSpecialOperation Operation = XlPasteSpecialOperation.xlPasteSpecialOperationNone,
            object SkipBlanks = null, object Transpose = null);
        void RemoveDuplicates(object Columns = null, XlYesNoGuess Header = XlYesNoGuess.xlNo);
        bool Replace(object What, object Replacement, object LookAt = null, object SearchOrder = null, object MatchCase = null,
            object MatchByte = null, object SearchFormat = null, object ReplaceFormat = null);
        dynamic Select();
        dynamic Sort(object Key1 = null, XlSortOrder Order1 = XlSortOrder.xlAscending, object Key2 = null, object Type = null,
            XlSortOrder Order2 = XlSortOrder.xlAscending, object Key3 = null, XlSortOrder Order3 = XlSortOrder.xlAscending,
            XlYesNoGuess Header = XlYesNoGuess.xlNo, object OrderCustom = null, object MatchCase = null,
            XlSortOrientation Orientation = XlSortOrientation.xlSortRows, XlSortMethod SortMethod = XlSortMethod.xlPinYin,
            XlSortDataOption DataOption1 = XlSortDataOption.xlSortNormal, XlSortDataOption DataOption2 = XlSortDataOption.xlSortNormal,
            XlSortDataOption DataOption3 = XlSortDataOption.xlSortNormal);
        Range SpecialCells(XlCellType Type, object Value = null);
        dynamic TextToColumns(object Destination = null, XlTextParsingType DataType = XlTextParsingType.xlDelimited,
            XlTextQualifier TextQualifier = XlTextQualifier.xlTextQualifierDoubleQuote, object ConsecutiveDelimiter = null, object Tab = null,
            object Semicolon = null, object Comma = null, object Space = null, object Other = null, object OtherChar = null,
            object FieldInfo = null, object DecimalSeparator = null, object ThousandsSeparator = null, object TrailingMinusNumbers = null);
    }

    public interface Areas : IEnumerable
    {
        int Count { get; }
        [System.Runtime.CompilerServices.IndexerName("Area")]
        Range this[int Index] { get; }
        Range Item(int Index);
    }

    public interface Font
    {
        dynamic Name { get; set; }
        dynamic Size { get; set; }
        dynamic Bold { get; set; }
        dynamic Italic { get; set; }
        dynamic Underline { get; set; }
        dynamic Strikethrough { get; set; }
        dynamic FontStyle { get; set; }
        dynamic Color { get; set; }
    }

    public interface Interior
    {
        dynamic Color { get; set; }
        dynamic Pattern { get; set; }
        dynamic TintAndShade { get; set; }
        dynamic PatternTintAndShade { get; set; }
    }

    public static class Constants
    {
        public const int xlNone = -4142;
    }

    public interface Validation
    {
        string Formula1 { get; }
        int Type { get; }
    }

    public interface AutoFilter
    {
        Range Range { get; }
        bool FilterMode { get; }
        void ShowAllData();
    }

    public interface Sort
    {
        SortFields SortFields { get; }
        XlYesNoGuess Header { get; set; }
        bool MatchCase { get; set; }
        XlSortOrientation Orientation { get; set; }
        void SetRange(Range Rng);
        void Apply();
    }

    public interface SortFields
    {
        void Clear();
        SortField Add(Range Key, object SortOn = null, object Order = null, object CustomOrder = null, object DataOption = null);
    }

    public interface SortField
    {
    }

    public interface ListObjects : IEnumerable
    {
        int Count { get; }
        [System.Runtime.CompilerServices.IndexerName("Table")]
        ListObject this[object Index] { get; }
        Indexer<object, ListObject> Item { get; }
        ListObject Add(XlListObjectSourceType SourceType = XlListObjectSourceType.xlSrcRange, object Source = null, object LinkSource = null,
            XlYesNoGuess XlListObjectHasHeaders = XlYesNoGuess.xlGuess, object Destination = null, object TableStyleName = null);
    }

    public interface ListObject
    {
        string Name { get; set; }
        Range Range { get; }
        Range DataBodyRange { get; }
        Range HeaderRowRange { get; }
        ListColumns ListColumns { get; }
        ListRows ListRows { get; }
        AutoFilter AutoFilter { get; }
        Sort Sort { get; }
        bool ShowHeaders { get; set; }
        bool ShowTotals { get; set; }
        dynamic TableStyle { get; set; }
        void Delete();
        void Resize(Range Range);
        void Unlist();
    }

    public interface ListRows : IEnumerable
    {
        int Count { get; }
        ListRow this[object Index] { get; }
        ListRow Add(object Position = null, object AlwaysInsert = null);
    }

    public interface ListRow
    {
        Range Range { get; }
        void Delete();
    }

    public interface ListColumns : IEnumerable
    {
        int Count { get; }
        ListColumn this[object Index] { get; }
        ListColumn Add(object Position = null);
    }

    public interface ListColumn
    {
        string Name { get; set; }
        int Index { get; }
        Range Range { get; }
        Range DataBodyRange { get; }
        void Delete();
    }

    public interface PivotCaches : IEnumerable
    {
        int Count { get; }
        PivotCache Item(object Index);
        PivotCache Add(XlPivotTableSourceType SourceType, object SourceData = null);
        PivotCache Create(XlPivotTableSourceType SourceType, object SourceData = null, object Version = null);
    }

    public interface PivotCache
    {
        bool BackgroundQuery { get; set; }
        XlPivotTableMissingItems MissingItemsLimit { get; set; }
        dynamic SourceData { get; set; }
        PivotTable CreatePivotTable(object TableDestination, object TableName = null, object ReadData = null, object DefaultVersion = null);
        void Refresh();
    }

    public interface PivotTables : IEnumerable
    {
        int Count { get; }
        PivotTable Item(object Index);
    }

    public interface PivotTable
    {
        string Name { get; set; }
        bool ColumnGrand { get; set; }
        bool RowGrand { get; set; }
        Range ColumnRange { get; }
        Range RowRange { get; }
        Range DataBodyRange { get; }
        Range TableRange1 { get; }
        Range TableRange2 { get; }
        int CompactRowIndent { get; set; }
        PivotField DataPivotField { get; }
        bool DisplayErrorString { get; set; }
        bool DisplayFieldCaptions { get; set; }
        bool DisplayImmediateItems { get; set; }
        bool DisplayNullString { get; set; }
        bool EnableDrilldown { get; set; }
        string ErrorString { get; set; }
        bool FieldListSortAscending { get; set; }
        string GrandTotalName { get; set; }
        bool HasAutoFormat { get; set; }
        bool InGridDropZones { get; set; }
        bool MergeLabels { get; set; }
        string NullString { get; set; }
        int PageFieldOrder { get; set; }
        int PageFieldWrapCount { get; set; }
        bool PreserveFormatting { get; set; }
        bool PrintDrillIndicators { get; set; }
        bool PrintTitles { get; set; }
        bool RepeatItemsOnEachPrintedPage { get; set; }
        bool SaveData { get; set; }
        bool ShowDrillIndicators { get; set; }
        bool ShowValuesRow { get; set; }
        bool SortUsingCustomLists { get; set; }
        dynamic SourceData { get; set; }
        dynamic TableStyle2 { get; set; }
        bool TotalsAnnotation { get; set; }
        PivotField AddDataField(object Field, object Caption = null, object Function = null);
        void ClearTable();
        PivotCache PivotCache();
        dynamic PivotFields(object Index = null);
        void RefreshTable();
        void RepeatAllLabels(XlPivotFieldRepeatLabels Repeat);
        void RowAxisLayout(XlLayoutRowType RowLayout);
        dynamic get_ColumnFields(object Index = null);
        dynamic get_DataFields(object Index = null);
        dynamic get_PageFields(object Index = null);
        dynamic get_RowFields(object Index = null);
    }

    public interface PivotFields : IEnumerable
    {
        int Count { get; }
        PivotField Item(object Index);
    }

    public interface PivotField
    {
        string Name { get; set; }
        string Caption { get; set; }
        string SourceName { get; }
        bool AllItemsVisible { get; }
        CubeField CubeField { get; }
        dynamic CurrentPage { get; set; }
        XlPivotFieldDataType DataType { get; }
        bool EnableMultiplePageItems { get; set; }
        XlConsolidationFunction Function { get; set; }
        XlPivotFieldOrientation Orientation { get; set; }
        dynamic Position { get; set; }
        dynamic VisibleItemsList { get; set; }
        dynamic NumberFormat { get; set; }
        void ClearAllFilters();
        dynamic PivotItems(object Index = null);
    }

    public interface PivotItems : IEnumerable
    {
        int Count { get; }
        PivotItem Item(object Index);
    }

    public interface PivotItem
    {
        string Name { get; set; }
        bool Visible { get; set; }
    }

    public interface CubeField
    {
        bool AllItemsVisible { get; }
        bool EnableMultiplePageItems { get; set; }
    }

    public interface ChartObjects : IEnumerable
    {
        int Count { get; }
        ChartObject Add(double Left, double Top, double Width, double Height);
        dynamic Item(object Index);
    }

    public interface ChartObject
    {
        Chart Chart { get; }
        string Name { get; set; }
        double Height { get; set; }
        double Left { get; set; }
        double Top { get; set; }
        double Width { get; set; }
        Range TopLeftCell { get; }
        Range BottomRightCell { get; }
        dynamic Delete();
    }

    public interface Chart
    {
        ChartArea ChartArea { get; }
        ChartTitle ChartTitle { get; }
        XlChartType ChartType { get; set; }
        bool HasLegend { get; set; }
        bool HasTitle { get; set; }
        dynamic Axes(object Type = null, XlAxisGroup AxisGroup = XlAxisGroup.xlPrimary);
        bool Export(string Filename, object FilterName = null, object Interactive = null);
        SeriesCollection SeriesCollection(object Index = null);
        void SetElement(MsoChartElementType Element);
        void SetSourceData(Range Source, object PlotBy = null);
    }

    public interface ChartArea
    {
        dynamic Copy();
        dynamic Select(object Replace = null);
    }

    public interface ChartTitle
    {
        string Text { get; set; }
    }

    public interface Axis
    {
        bool HasTitle { get; set; }
        AxisTitle AxisTitle { get; }
        double MinimumScale { get; set; }
        double MaximumScale { get; set; }
        bool MinimumScaleIsAuto { get; set; }
        bool MaximumScaleIsAuto { get; set; }
    }

    public interface AxisTitle
    {
        string Text { get; set; }
    }

    public interface SeriesCollection : IEnumerable
    {
        int Count { get; }
        Series Item(object Index);
    }

    public interface Series
    {
        string Name { get; set; }
        bool HasDataLabels { get; set; }
        dynamic Values { get; set; }
        dynamic XValues { get; set; }
    }

    public interface Names : IEnumerable
    {
        int Count { get; }
        Name Item(object Index = null, object IndexLocal = null, object RefersTo = null);
        Name Add(object Name = null, object RefersTo = null);
    }

    public interface Name
    {
        string Name { get; set; }
        dynamic RefersTo { get; set; }
        Range RefersToRange { get; }
        dynamic Parent { get; }
        void Delete();
    }

    public interface Windows : IEnumerable
    {
        int Count { get; }
        Window this[object Index] { get; }
    }

    public interface Window
    {
        Application Application { get; }
        Pane ActivePane { get; }
        int Hwnd { get; }
        dynamic Zoom { get; set; }
        bool Visible { get; set; }
        XlWindowState WindowState { get; set; }
        dynamic Activate();
    }

    public interface Pane
    {
        Range VisibleRange { get; }
        int PointsToScreenPixelsX(int Points);
        int PointsToScreenPixelsY(int Points);
    }

    public interface ProtectedViewWindows : IEnumerable
    {
        Application Application { get; }
        int Count { get; }
        ProtectedViewWindow this[object Index] { get; }
    }

    public interface ProtectedViewWindow
    {
        Application Application { get; }
        Workbook Workbook { get; }
        string Caption { get; }
        bool Edit();
    }

    public interface WorksheetFunction
    {
        double CountA(object Arg1, object Arg2 = null);
        dynamic HLookup(object Arg1, object Arg2, object Arg3, object Arg4 = null);
        dynamic VLookup(object Arg1, object Arg2, object Arg3, object Arg4 = null);
        dynamic Lookup(object Arg1, object Arg2, object Arg3 = null);
        double Match(object Arg1, object Arg2, object Arg3 = null);
        string Text(object Arg1, string Arg2);
    }

    public interface Connections : IEnumerable
    {
        int Count { get; }
        WorkbookConnection this[object Index] { get; }
    }

    public interface WorkbookConnection
    {
        string Name { get; }
        XlConnectionType Type { get; }
        OLEDBConnection OLEDBConnection { get; }
        void Refresh();
    }

    public interface OLEDBConnection
    {
        bool BackgroundQuery { get; set; }
        string SourceConnectionFile { get; set; }
    }
}

namespace Microsoft.Vbe.Interop
{
    public enum vbext_ComponentType
    {
        vbext_ct_StdModule,
        vbext_ct_ClassModule,
        vbext_ct_MSForm,
        vbext_ct_ActiveXDesigner,
        vbext_ct_Document
    }

    public interface VBProject
    {
        VBComponents VBComponents { get; }
    }

    public interface VBComponents : IEnumerable
    {
        VBComponent Add(vbext_ComponentType ComponentType);
        void Remove(VBComponent VBComponent);
    }

    public interface VBComponent
    {
        string Name { get; set; }
        CodeModule CodeModule { get; }
    }

    public interface CodeModule
    {
        void AddFromFile(string FileName);
        void AddFromString(string String);
    }
}
