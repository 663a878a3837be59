/*
 * Registers design-time help text for the CSV, workbook and Excel activities by filling a Windows
 * Workflow designer AttributeTableBuilder that the caller supplies. AddDescription first pairs
 * each activity type with a resource string through the shared AddDescription helper. It then
 * attaches DescriptionAttribute instances to individual properties named by string, plus a few
 * DisplayNameAttribute and MetadataInfoAttribute instances. Nearly all text comes from the design
 * assembly's resource class under the PresentationResources alias; one CSV block reads the runtime
 * assembly's resource class instead. The method keeps no state of its own: everything it adds sits
 * in the builder and matters only once a table built from that builder is registered with the
 * designer.
 */
using System.Activities.Presentation.Metadata;
using System.ComponentModel;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Design;
using PresentationResources = UiPath.Excel.Activities.Design.Properties.UiPath_Excel_Activities_Design;

namespace UiPath.Excel.Activities.Design;

public partial class DesignerMetadata : DesignerMetadataBase, IRegisterMetadata
{
    /// <summary>
    /// Adds to the builder and returns nothing; building the attribute table and registering it are
    /// left to the caller. Type arguments and typeof operands are checked by the compiler. Member
    /// names are plain strings, so renaming a property on an activity still compiles here. The old
    /// string then no longer names a member of that type, and its description cannot reach the
    /// renamed property. Each call is keyed by the pair of type and member, so calls for different
    /// members do not depend on one another's order.
    /// </summary>
    private void AddDescription(AttributeTableBuilder builder)
    {
        #region Activities

        // The CSV activities sit in UiPath.CSV.Activities, which is neither an enclosing namespace
        // nor imported, so they are written fully qualified. ReadCsvFile and WriteCsvFile take
        // their type text from CSV-named resources, while their property texts are registered
        // further down in the Properties region.
        builder.AddDescription<UiPath.CSV.Activities.ReadCsvFile>(PresentationResources.ReadCSVFileDescription);
        builder.AddDescription<UiPath.CSV.Activities.WriteCsvFile>(PresentationResources.WriteCSVFileDescription);
        // ExportExcelToCsvX is listed among the CSV entries but lives in the Business namespace.
        // Its resource uses the underscore form ExportToCsvX_Description rather than the plain
        // Description suffix, so look it up by that exact name.
        builder.AddDescription<UiPath.Excel.Activities.Business.ExportExcelToCsvX>(PresentationResources.ExportToCsvX_Description);
        // AppendCsvFile gets a type description here, but AppendWriteCsvFile, whose properties are
        // described further down, gets none anywhere in this method.
        builder.AddDescription<UiPath.CSV.Activities.AppendCsvFile>(PresentationResources.AppendCsvFileDescription);
        // Unqualified names from here through ExcelLookUpRange resolve through the enclosing
        // UiPath.Excel.Activities namespaces or the two UiPath.Shared usings. They never resolve
        // through the Business namespace, because a child namespace is not searched implicitly and
        // no using imports it. Same-named Business types are therefore distinct types and need
        // their own qualified entries below.
        builder.AddDescription<ExcelApplicationScope>(PresentationResources.ExcelApplicationScopeDescription);
        // AppendRange, ReadCell, ReadCellFormula, WriteCell, ReadRange and WriteRange each have an
        // Excel-prefixed counterpart further down. Each of these types needs its own entry with
        // its own resource, since a description registered for one type is not shared with
        // another.
        builder.AddDescription<AppendRange>(PresentationResources.AppendRangeDescription);
        builder.AddDescription<ReadCell>(PresentationResources.ReadCellDescription);
        builder.AddDescription<ReadCellFormula>(PresentationResources.ReadCellFormulaDescription);
        builder.AddDescription<WriteCell>(PresentationResources.WriteCellDescription);
        builder.AddDescription<ReadRange>(PresentationResources.ReadRangeDescription);
        builder.AddDescription<WriteRange>(PresentationResources.WriteRangeDescription);
        // ExecuteMacro and InvokeVBA also get property descriptions in the Properties region.
        // Removing one of these activities means removing both its entry here and its property
        // block there.
        builder.AddDescription<ExecuteMacro>(PresentationResources.ExecuteMacroDescription);
        builder.AddDescription<InvokeVBA>(PresentationResources.InvokeVBADescription);
        // The type is ExcelDeleteRange but its resource is DeleteRangeDescription, without the
        // Excel prefix. Renaming either side does not rename the other.
        builder.AddDescription<ExcelDeleteRange>(PresentationResources.DeleteRangeDescription);
        builder.AddDescription<CreateTable>(PresentationResources.CreateTableDescription);
        builder.AddDescription<GetTableRange>(PresentationResources.GetTableRangeDescription);
        builder.AddDescription<ReadColumn>(PresentationResources.ReadColumnDescription);
        builder.AddDescription<ReadRow>(PresentationResources.ReadRowDescription);
        // The Excel-prefixed group that starts here pairs each type with a resource built from the
        // full type name plus Description. The exceptions are the insert/delete row and column
        // types further down.
        builder.AddDescription<ExcelGetCellColor>(PresentationResources.ExcelGetCellColorDescription);
        builder.AddDescription<ExcelReadColumn>(PresentationResources.ExcelReadColumnDescription);
        builder.AddDescription<ExcelReadRow>(PresentationResources.ExcelReadRowDescription);
        builder.AddDescription<ExcelSetRangeColor>(PresentationResources.ExcelSetRangeColorDescription);
        builder.AddDescription<ExcelAppendRange>(PresentationResources.ExcelAppendRangeDescription);
        builder.AddDescription<ExcelReadCell>(PresentationResources.ExcelReadCellDescription);
        builder.AddDescription<ExcelReadCellFormula>(PresentationResources.ExcelReadCellFormulaDescription);
        builder.AddDescription<ExcelWriteCell>(PresentationResources.ExcelWriteCellDescription);
        builder.AddDescription<ExcelReadRange>(PresentationResources.ExcelReadRangeDescription);
        builder.AddDescription<ExcelWriteRange>(PresentationResources.ExcelWriteRangeDescription);
        // ExcelInsertColumn and ExcelDeleteColumn are single-column activities, separate from the
        // combined ExcelInsertDeleteColumns registered below. Each gets its own resource text.
        builder.AddDescription<ExcelInsertColumn>(PresentationResources.ExcelInsertColumnDescription);
        builder.AddDescription<ExcelDeleteColumn>(PresentationResources.ExcelDeleteColumnDescription);
        builder.AddDescription<ExcelSortTable>(PresentationResources.ExcelSortTableDescription);
        builder.AddDescription<ExcelFilterTable>(PresentationResources.ExcelFilterTableDescription);
        builder.AddDescription<ExcelSelectRange>(PresentationResources.ExcelSelectRangeDescription);
        builder.AddDescription<ExcelGetTableRange>(PresentationResources.ExcelGetTableRangeDescription);
        builder.AddDescription<ExcelCloseWorkbook>(PresentationResources.ExcelCloseWorkbookDescription);
        builder.AddDescription<ExcelSaveWorkbook>(PresentationResources.ExcelSaveWorkbookDescription);
        builder.AddDescription<ExcelCreateTable>(PresentationResources.ExcelCreateTableDescription);
        // ExcelCreatePivotTable and ExcelRefreshPivotTable are the older pivot activities. They
        // are separate from the Business pivot types registered after the blank line and share no
        // text with them.
        builder.AddDescription<ExcelCreatePivotTable>(PresentationResources.ExcelCreatePivotTableDescription);
        builder.AddDescription<ExcelGetSelectedRange>(PresentationResources.ExcelGetSelectedRangeDescription);
        builder.AddDescription<ExcelGetWorkbookSheets>(PresentationResources.ExcelGetWorkbookSheetsDescription);
        builder.AddDescription<ExcelGetWorkbookSheet>(PresentationResources.ExcelGetWorkbookSheetDescription);
        builder.AddDescription<ExcelRefreshPivotTable>(PresentationResources.ExcelRefreshPivotTableDescription);
        builder.AddDescription<ExcelAutoFillRange>(PresentationResources.ExcelAutoFillRangeDescription);
        // The type is ExcelInsertDeleteRows but the resource is ExcelInsertRemoveRowsDescription,
        // and the next entry follows the same Remove wording. Searching the resources by the type
        // name will not find these entries.
        builder.AddDescription<ExcelInsertDeleteRows>(PresentationResources.ExcelInsertRemoveRowsDescription);
        builder.AddDescription<ExcelInsertDeleteColumns>(PresentationResources.ExcelInsertRemoveColumnsDescription);
        builder.AddDescription<ExcelCopyPasteRange>(PresentationResources.ExcelCopyPasteRangeDescription);
        builder.AddDescription<ExcelCopySheet>(PresentationResources.ExcelCopySheetDescription);
        builder.AddDescription<ExcelRemoveDuplicatesRange>(PresentationResources.ExcelRemoveDuplicatesRangeDescription);
        // ExcelLookUpRange closes the group of types that resolve without qualification. From the
        // blank line on, nearly every type is spelled out with its Business or Windows.Business
        // namespace.
        builder.AddDescription<ExcelLookUpRange>(PresentationResources.ExcelLookUpRangeDescription);

        // ExcelApplicationCard reads ExcelApplicationDescription, which carries neither Card nor X
        // in its name. Its ten property descriptions are the first block of the New Excel
        // Activities region.
        builder.AddDescription<UiPath.Excel.Activities.Business.ExcelApplicationCard>(PresentationResources.ExcelApplicationDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.CopyPasteRangeX>(PresentationResources.CopyPasteRangeXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.AppendRangeX>(PresentationResources.AppendRangeXDescription);
        // CreatePivotTableXv2 and CreatePivotTableX, two entries below, read the same
        // CreatePivotTableXDescription, so editing that resource changes the help text of both
        // activities at once. Their property descriptions further down also use identical
        // resources.
        builder.AddDescription<UiPath.Excel.Activities.Business.CreatePivotTableXv2>(PresentationResources.CreatePivotTableXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.CreateTableX>(PresentationResources.CreateTableXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.CreatePivotTableX>(PresentationResources.CreatePivotTableXDescription);
        // ExcelForEachRow and ExcelForEachRowX share ExcelForEachRowDescription. Only
        // ExcelForEachRowX receives property descriptions later in this method.
        builder.AddDescription<UiPath.Excel.Activities.Business.ExcelForEachRow>(PresentationResources.ExcelForEachRowDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.ExcelForEachRowX>(PresentationResources.ExcelForEachRowDescription);
        // RefreshPivotTableX also gets two attributes on its Table property further down, a
        // description and a MetadataInfoAttribute, so it appears in three places in this method.
        builder.AddDescription<UiPath.Excel.Activities.Business.RefreshPivotTableX>(PresentationResources.RefreshPivotTableXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.TextToColumnsX>(PresentationResources.TextToColumnsXDescription);
        // VLookupX, LookupX and MatchFunctionX each get a distinct resource here and their own
        // property blocks later. MatchFunctionX's property texts use Tooltip-named resources
        // rather than Description-named ones.
        builder.AddDescription<UiPath.Excel.Activities.Business.VLookupX>(PresentationResources.VLookupXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.LookupX>(PresentationResources.LookupXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.MatchFunctionX>(PresentationResources.MatchFunctionXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.WriteCellX>(PresentationResources.WriteCellXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.InsertSheetX>(PresentationResources.InsertSheetXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.RenameSheetX>(PresentationResources.RenameSheetXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.DeleteSheetX>(PresentationResources.DeleteSheetXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.FilterX>(PresentationResources.FilterXDescription);
        // FilterPivotTableX reads FilterPivotTableDescription, which has no X. Its property texts
        // use FilterPivotTable…_Tooltip names.
        builder.AddDescription<UiPath.Excel.Activities.Business.FilterPivotTableX>(PresentationResources.FilterPivotTableDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.DuplicateSheetX>(PresentationResources.DuplicateSheetXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.RemoveDuplicatesX>(PresentationResources.RemoveDuplicatesXDescription);
        // From here the resource names mix two styles, TypeX_Description and TypeXDescription. The
        // exact spelling used in each call is the one that must exist on the resource class.
        builder.AddDescription<UiPath.Excel.Activities.Business.AutoFillX>(PresentationResources.AutoFillX_Description);
        builder.AddDescription<UiPath.Excel.Activities.Business.AutoFitX>(PresentationResources.AutoFitX_Description);
        // InsertExcelChartX has the largest set of layout properties among the chart activities,
        // Top, Left, ChartHeight and ChartWidth among them, all described in the Properties
        // region.
        builder.AddDescription<UiPath.Excel.Activities.Business.InsertExcelChartX>(PresentationResources.InsertExcelChartX_Description);
        builder.AddDescription<UiPath.Excel.Activities.Business.FillRangeX>(PresentationResources.FillRangeX_Description);
        builder.AddDescription<UiPath.Excel.Activities.Business.FindFirstLastDataRowX>(PresentationResources.FindFirstLastDataRowXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.DeleteColumnX>(PresentationResources.DeleteColumnXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.InsertColumnX>(PresentationResources.InsertColumnX_Description);
        builder.AddDescription<UiPath.Excel.Activities.Business.SortX>(PresentationResources.SortXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.SortColumnX>(PresentationResources.SortColumnXDescription);
        // DeleteRowsX, FormatRangeX and ExecuteMacroX each have property blocks in the New Excel
        // Activities region. The argument types ExecuteMacroArgumentX and InvokeVBAArgumentX,
        // registered a few entries below, do as well.
        builder.AddDescription<UiPath.Excel.Activities.Business.DeleteRowsX>(PresentationResources.DeleteRowsXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.FormatRangeX>(PresentationResources.FormatRangeXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.ExecuteMacroX>(PresentationResources.ExecuteMacroXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.SaveAsPdfX>(PresentationResources.SaveAsPdfX_Description);
        // GetCellColorX is written without a namespace, unlike its Business neighbours. It
        // resolves through the enclosing namespaces or the UiPath.Shared usings, and its property
        // descriptions below are written the same way.
        builder.AddDescription<GetCellColorX>(PresentationResources.GetCellColorX_Description);
        builder.AddDescription<UiPath.Excel.Activities.Business.InsertRowsX>(PresentationResources.InsertRowsXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.SaveExcelFileX>(PresentationResources.SaveExcelFileX_Description);
        // PivotTableFieldX, ExecuteMacroArgumentX and InvokeVBAArgumentX are registered like
        // activities even though their names describe fields and arguments. Each also gets
        // property descriptions below.
        builder.AddDescription<UiPath.Excel.Activities.Business.PivotTableFieldX>(PresentationResources.PivotTableFieldXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.ExecuteMacroArgumentX>(PresentationResources.ExecuteMacroArgumentXDescription);
        // InvokeVBAX uses the Activity_Name_Description naming style, while the next entry and the
        // older InvokeVBA use other styles.
        builder.AddDescription<UiPath.Excel.Activities.Business.InvokeVBAX>(PresentationResources.Activity_InvokeVBAX_Description);
        // The type-level text for InvokeVBAArgumentX is the same
        // InvokeVBAArgumentX_ArgumentValueDescription resource later attached to its ArgumentValue
        // property. Editing that resource changes both the type help and the property help.
        builder.AddDescription<UiPath.Excel.Activities.Business.InvokeVBAArgumentX>(PresentationResources.InvokeVBAArgumentX_ArgumentValueDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.SaveExcelFileAsX>(PresentationResources.SaveExcelFileAsX_Description);
        // ChangePivotTableDataSourceX gets its PivotTable and NewSourceRange descriptions below;
        // NewSourceRange reads a resource named NewSourceDescription.
        builder.AddDescription<UiPath.Excel.Activities.Business.ChangePivotTableDataSourceX>(PresentationResources.ChangePivotTableDataSourceXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.ReadCellValueX>(PresentationResources.ReadCellValueXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.ReadCellFormulaX>(PresentationResources.ReadCellFormulaXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.ForEachSheetX>(PresentationResources.ForEachSheetXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.ClearRangeX>(PresentationResources.ClearRangeXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.WriteRangeX>(PresentationResources.WriteRangeXDescription);
        // CopyChartToClipboardX reads CopyChartToClipboardDescription with no X, and two entries
        // below RefreshDataConnectionsX likewise reads RefreshDataConnectionsDescription.
        builder.AddDescription<UiPath.Excel.Activities.Business.CopyChartToClipboardX>(PresentationResources.CopyChartToClipboardDescription);
        // UpdateChartX's own Chart property is described below. So are properties of the
        // ChartModifications types, although those types never get a type-level description in
        // this method.
        builder.AddDescription<UiPath.Excel.Activities.Business.UpdateChartX>(PresentationResources.UpdateChartXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.RefreshDataConnectionsX>(PresentationResources.RefreshDataConnectionsDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.FindReplaceValueX>(PresentationResources.FindReplaceValueXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.ReadRangeX>(PresentationResources.ReadRangeX_Description);
        // SelectRangeX and GetSelectedRangeX live in UiPath.Excel.Activities.Windows.Business, not
        // in Business, and must be qualified with that namespace here and in their property
        // registrations.
        builder.AddDescription<UiPath.Excel.Activities.Windows.Business.SelectRangeX>(PresentationResources.SelectRangeX_Description);
        builder.AddDescription<UiPath.Excel.Activities.Windows.Business.GetSelectedRangeX>(PresentationResources.GetSelectedRangeX_Description);
        // ProtectSheetX and UnprotectSheetX both have Password and SecurePassword properties
        // described below. Each pair of type and member needs its own call even when the names
        // match.
        builder.AddDescription<UiPath.Excel.Activities.Business.ProtectSheetX>(PresentationResources.ProtectSheetXDescription);
        builder.AddDescription<UiPath.Excel.Activities.Business.UnprotectSheetX>(PresentationResources.Activity_UnprotectSheetX_Description);
        // ExcelProcessScopeX's eight property descriptions close the method.
        builder.AddDescription<UiPath.Excel.Activities.Business.ExcelProcessScopeX>(PresentationResources.Activity_ExcelProcessScopeX_Description);
        // SequenceX reads a resource named Activity_SingleExcelProcessScope_Description, and this
        // method registers no property texts for it.
        builder.AddDescription<UiPath.Excel.Activities.Business.SequenceX>(PresentationResources.Activity_SingleExcelProcessScope_Description);
        // The two sensitivity label activities get type-level text only. This method attaches
        // nothing to their properties.
        builder.AddDescription<UiPath.Excel.Activities.Business.GetSensitivityLabelX>(PresentationResources.Activity_GetSensitivityLabelX_Description);
        builder.AddDescription<UiPath.Excel.Activities.Business.AddSensitivityLabelX>(PresentationResources.Activity_AddSensitivityLabelX_Description);
        #endregion

        #region Properties

        // typeof with empty angle brackets yields the open generic definition, so the SheetName
        // description is keyed to ExcelInteropActivity<> itself rather than to any closed form of
        // it. The same SheetNameDescription resource is reused for WorkbookActivity<> just below.
        builder.AddCustomAttributes(typeof(ExcelInteropActivity<>), "SheetName", new DescriptionAttribute(PresentationResources.SheetNameDescription));

        // WorkbookActivity<> gets four descriptions, all on its open generic definition. Password
        // reads WorkbookPasswordDescription, the same resource used for ExcelApplicationScope's
        // Password, so that text serves both.
        builder.AddCustomAttributes(typeof(WorkbookActivity<>), "WorkbookPath", new DescriptionAttribute(PresentationResources.WorkbookLocalPathDescription));
        builder.AddCustomAttributes(typeof(WorkbookActivity<>), "WorkbookPathResource", new DescriptionAttribute(PresentationResources.WorkbookResourceDescription));
        builder.AddCustomAttributes(typeof(WorkbookActivity<>), "SheetName", new DescriptionAttribute(PresentationResources.SheetNameDescription));
        builder.AddCustomAttributes(typeof(WorkbookActivity<>), "Password", new DescriptionAttribute(PresentationResources.WorkbookPasswordDescription));

        // ReadCsvFile gets six property descriptions. The member name Delimitator is used as the
        // property is spelled, and it must keep matching that spelling. FilePath, Delimitator and
        // Encoding read resources shared with WriteCsvFile and AppendCsvFile, so editing one of
        // them changes the help text on all three activities.
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.ReadCsvFile), "FilePath", new DescriptionAttribute(PresentationResources.CSVFilePathDescription));
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.ReadCsvFile), "Delimitator", new DescriptionAttribute(PresentationResources.DelimiterDescription));
        // The DataTable text differs per CSV activity: ReadCSVFile…, WriteCSVFile… and
        // AppendCSVFile…. The remaining properties share text.
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.ReadCsvFile), "DataTable", new DescriptionAttribute(PresentationResources.ReadCSVFileDataTableDescription));
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.ReadCsvFile), "IncludeColumnNames", new DescriptionAttribute(PresentationResources.CSVIncludeColumnNamesDescription));
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.ReadCsvFile), "Encoding", new DescriptionAttribute(PresentationResources.EncodingDescription));
        // IgnoreQuotes is described only on ReadCsvFile; the writing activities describe quoting
        // through ShouldQuote instead.
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.ReadCsvFile), "IgnoreQuotes", new DescriptionAttribute(PresentationResources.IgnoreQuotesDescription));

        // WriteCsvFile gets six descriptions. Its ShouldQuote text comes from a long
        // Activity_WriteCsvFile_Property_ShouldQuote_Description resource in the design resources.
        // It is distinct from the ShouldQuoteDescription resource that AppendWriteCsvFile reads
        // from the runtime resources.
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.WriteCsvFile), "DataTable", new DescriptionAttribute(PresentationResources.WriteCSVFileDataTableDescription));
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.WriteCsvFile), "AddHeaders", new DescriptionAttribute(PresentationResources.CSVAddHeadersDescription));
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.WriteCsvFile), "FilePath", new DescriptionAttribute(PresentationResources.CSVFilePathDescription));
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.WriteCsvFile), "Delimitator", new DescriptionAttribute(PresentationResources.DelimiterDescription));
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.WriteCsvFile), "Encoding", new DescriptionAttribute(PresentationResources.EncodingDescription));
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.WriteCsvFile), "ShouldQuote", new DescriptionAttribute(PresentationResources.Activity_WriteCsvFile_Property_ShouldQuote_Description));

        // AppendCsvFile gets four descriptions and none for AddHeaders or ShouldQuote.
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.AppendCsvFile), "FilePath", new DescriptionAttribute(PresentationResources.CSVFilePathDescription));
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.AppendCsvFile), "Delimitator", new DescriptionAttribute(PresentationResources.DelimiterDescription));
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.AppendCsvFile), "DataTable", new DescriptionAttribute(PresentationResources.AppendCSVFileDataTableDescription));
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.AppendCsvFile), "Encoding", new DescriptionAttribute(PresentationResources.EncodingDescription));

        // These seven calls read Excel.Activities.Properties.UiPath_Excel_Activities instead of
        // PresentationResources. The partially qualified name resolves because the enclosing
        // UiPath namespace makes Excel mean UiPath.Excel. Several of these resource names also
        // exist on PresentationResources and are used for WriteCsvFile just above. The text for
        // AppendWriteCsvFile therefore has to be edited in the runtime resource set, not the
        // design one.
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.AppendWriteCsvFile), "DataTable", new DescriptionAttribute(Excel.Activities.Properties.UiPath_Excel_Activities.WriteCSVFileDataTableDescription));
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.AppendWriteCsvFile), "AddHeaders", new DescriptionAttribute(Excel.Activities.Properties.UiPath_Excel_Activities.CSVAddHeadersDescription));
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.AppendWriteCsvFile), "FilePath", new DescriptionAttribute(Excel.Activities.Properties.UiPath_Excel_Activities.CSVFilePathDescription));
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.AppendWriteCsvFile), "Delimitator", new DescriptionAttribute(Excel.Activities.Properties.UiPath_Excel_Activities.DelimiterDescription));
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.AppendWriteCsvFile), "Encoding", new DescriptionAttribute(Excel.Activities.Properties.UiPath_Excel_Activities.EncodingDescription));
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.AppendWriteCsvFile), "ShouldQuote", new DescriptionAttribute(Excel.Activities.Properties.UiPath_Excel_Activities.ShouldQuoteDescription));
        // CsvAction is described only for AppendWriteCsvFile.
        builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.AppendWriteCsvFile), "CsvAction", new DescriptionAttribute(Excel.Activities.Properties.UiPath_Excel_Activities.CsvActionDescription));

        // ExecuteMacro's three members are named MacroName, MacroParameters and MacroOutput;
        // ExecuteMacroX below uses MacroName and Result with different resources.
        builder.AddCustomAttributes(typeof(ExecuteMacro), "MacroName", new DescriptionAttribute(PresentationResources.MacroNameDescription));
        builder.AddCustomAttributes(typeof(ExecuteMacro), "MacroParameters", new DescriptionAttribute(PresentationResources.MacroParametersDescription));
        builder.AddCustomAttributes(typeof(ExecuteMacro), "MacroOutput", new DescriptionAttribute(PresentationResources.MacroOutputDescription));

        // AppendRange gets a description only for DataTable; its other members get none here.
        builder.AddCustomAttributes(typeof(AppendRange), "DataTable", new DescriptionAttribute(PresentationResources.AppendRangeDataTableDescription));

        // WriteRange gets StartingCell, DataTable and AddHeaders, each from a WriteRange-prefixed
        // resource. WriteRangeX below describes its data through Source and Destination instead.
        builder.AddCustomAttributes(typeof(WriteRange), "StartingCell", new DescriptionAttribute(PresentationResources.WriteRangeStartingCellDescription));
        builder.AddCustomAttributes(typeof(WriteRange), "DataTable", new DescriptionAttribute(PresentationResources.WriteRangeDataTableDescription));
        builder.AddCustomAttributes(typeof(WriteRange), "AddHeaders", new DescriptionAttribute(PresentationResources.WriteRangeAddHeadersDescription));

        // WriteCell's members are Cell and Text; WriteCellX below uses Cell and Value with
        // different resources.
        builder.AddCustomAttributes(typeof(WriteCell), "Cell", new DescriptionAttribute(PresentationResources.WriteCellCellDescription));
        builder.AddCustomAttributes(typeof(WriteCell), "Text", new DescriptionAttribute(PresentationResources.WriteCellTextDescription));

        // ExcelApplicationScope gets six descriptions. Password shares WorkbookPasswordDescription
        // with WorkbookActivity<>, and EditPassword reads EditWorkbookPasswordDescription.
        // ExcelApplicationCard below has same-named members but reads its own
        // ExcelApplicationCard_ resources for every one.
        builder.AddCustomAttributes(typeof(ExcelApplicationScope), "WorkbookPath", new DescriptionAttribute(PresentationResources.ExcelApplicationScopeWorkbookPathDescription));
        builder.AddCustomAttributes(typeof(ExcelApplicationScope), "Password", new DescriptionAttribute(PresentationResources.WorkbookPasswordDescription));
        builder.AddCustomAttributes(typeof(ExcelApplicationScope), "AutoSave", new DescriptionAttribute(PresentationResources.ExcelApplicationScopeAutoSaveDescription));
        builder.AddCustomAttributes(typeof(ExcelApplicationScope), "EditPassword", new DescriptionAttribute(PresentationResources.EditWorkbookPasswordDescription));
        builder.AddCustomAttributes(typeof(ExcelApplicationScope), "CreateNewFile", new DescriptionAttribute(PresentationResources.ExcelApplicationScopeCreateNewFileDescription));
        builder.AddCustomAttributes(typeof(ExcelApplicationScope), "ReadOnly", new DescriptionAttribute(PresentationResources.ExcelApplicationScopeReadOnlyDescription));

        // InvokeVBA gets four descriptions. InvokeVBAX below describes CodeFilePath and
        // EntryMethodName from its own resources, names its output Result, and has no
        // EntryMethodParameters entry.
        builder.AddCustomAttributes(typeof(InvokeVBA), "CodeFilePath", new DescriptionAttribute(PresentationResources.InvokeVBACodeFilePathDescription));
        builder.AddCustomAttributes(typeof(InvokeVBA), "EntryMethodName", new DescriptionAttribute(PresentationResources.InvokeVBAEntryMethodNameDescription));
        builder.AddCustomAttributes(typeof(InvokeVBA), "EntryMethodParameters", new DescriptionAttribute(PresentationResources.InvokeVBAEntryMethodParametersDescription));
        builder.AddCustomAttributes(typeof(InvokeVBA), "OutputValue", new DescriptionAttribute(PresentationResources.InvokeVBAOutputValueDescription));

        // ExcelCopySheet gets descriptions only for its destination file path and destination
        // sheet name.
        builder.AddCustomAttributes(typeof(ExcelCopySheet), "DestinationFilePath", new DescriptionAttribute(PresentationResources.CopySheetDestinationFilePathDescription));
        builder.AddCustomAttributes(typeof(ExcelCopySheet), "DestinationSheetName", new DescriptionAttribute(PresentationResources.CopySheetDestinationSheetNameDescription));

        // ExcelDeleteRange gets three descriptions; ShiftCells and ShiftOption are separate
        // members, each with its own text.
        builder.AddCustomAttributes(typeof(ExcelDeleteRange), "Range", new DescriptionAttribute(PresentationResources.DeleteRangeRangeDescription));
        builder.AddCustomAttributes(typeof(ExcelDeleteRange), "ShiftCells", new DescriptionAttribute(PresentationResources.DeleteRangeShiftCellsDescription));
        builder.AddCustomAttributes(typeof(ExcelDeleteRange), "ShiftOption", new DescriptionAttribute(PresentationResources.DeleteRangeShiftOptionDescription));

        #region New Excel Activities
        // From here each call is split over two lines and followed by a blank line, but the form
        // is unchanged: type, member name string, attribute. ExcelApplicationCard gets ten
        // property descriptions in this run.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelApplicationCard),
            "EditPassword", new DescriptionAttribute(PresentationResources.ExcelApplicationCard_EditPasswordDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelApplicationCard),
            "Password", new DescriptionAttribute(PresentationResources.ExcelApplicationCard_PasswordDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelApplicationCard),
            "WorkbookPath", new DescriptionAttribute(PresentationResources.ExcelApplicationCard_WorkbookPathDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelApplicationCard),
            "AutoSave", new DescriptionAttribute(PresentationResources.ExcelApplicationCard_AutoSaveDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelApplicationCard),
            "CreateNewFile", new DescriptionAttribute(PresentationResources.ExcelApplicationCard_CreateNewFileDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelApplicationCard),
            "ReadOnly", new DescriptionAttribute(PresentationResources.ExcelApplicationCard_ReadOnlyDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelApplicationCard),
            "Visible", new DescriptionAttribute(PresentationResources.ExcelApplicationCard_VisibleDescription));

        // KeepExcelFileOpen, ReadFormatting and ResizeWindow read resources named …Tooltip. Like
        // the Description-named ones, they are still wrapped in DescriptionAttribute, so they end
        // up as the same kind of metadata.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelApplicationCard),
            "KeepExcelFileOpen", new DescriptionAttribute(PresentationResources.ExcelApplicationCard_KeepExcelFileOpenTooltip));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelApplicationCard),
            "ReadFormatting", new DescriptionAttribute(PresentationResources.ExcelApplicationCard_ReadFormattingTooltip));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelApplicationCard),
            "ResizeWindow", new DescriptionAttribute(PresentationResources.ExcelApplicationCard_ResizeWindowTooltip));

        // AppendRangeX gets seven descriptions. StartingColumnName and DestinationHasHeaders use
        // the TypeX_Member_Description spelling, while the other five use TypeX_MemberDescription.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.AppendRangeX),
            "SourceRange", new DescriptionAttribute(PresentationResources.AppendRangeX_SourceRangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.AppendRangeX),
            "DestinationRange", new DescriptionAttribute(PresentationResources.AppendRangeX_DestinationRangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.AppendRangeX),
            "PasteOptions", new DescriptionAttribute(PresentationResources.AppendRangeX_PasteOptionsDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.AppendRangeX),
            "Transpose", new DescriptionAttribute(PresentationResources.AppendRangeX_TransposeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.AppendRangeX),
            "HasHeaders", new DescriptionAttribute(PresentationResources.AppendRangeX_HasHeadersDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.AppendRangeX),
            "StartingColumnName", new DescriptionAttribute(PresentationResources.AppendRangeX_StartingColumnName_Description));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.AppendRangeX),
            "DestinationHasHeaders", new DescriptionAttribute(PresentationResources.AppendRangeX_DestinationHasHeaders_Description));

        // AutoFillX describes only StartRange. AutoFitX, next, describes a member named Range from
        // a resource named AutoFitX_StartRangeDescription.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.AutoFillX),
            "StartRange", new DescriptionAttribute(PresentationResources.AutoFillX_StartRangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.AutoFitX),
            "Range", new DescriptionAttribute(PresentationResources.AutoFitX_StartRangeDescription));

        // RemoveDuplicatesX gets three descriptions. The Columns member reads
        // RemoveDuplicatesX_ColumnsToCompare, which has no Description suffix.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.RemoveDuplicatesX),
            "Range", new DescriptionAttribute(PresentationResources.RemoveDuplicatesX_RangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.RemoveDuplicatesX),
            "Columns", new DescriptionAttribute(PresentationResources.RemoveDuplicatesX_ColumnsToCompare));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.RemoveDuplicatesX),
            "HasHeaders", new DescriptionAttribute(PresentationResources.RemoveDuplicatesX_HasHeadersDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertExcelChartX),
            "Range", new DescriptionAttribute(PresentationResources.AutoFillX_StartRangeDescription));

        // CopyPasteRangeX gets four descriptions. AppendRangeX above has the same member names but
        // reads its own resources, so the two activities' texts can be changed independently.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CopyPasteRangeX),
            "SourceRange", new DescriptionAttribute(PresentationResources.CopyPasteRangeX_SourceRangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CopyPasteRangeX),
            "DestinationRange", new DescriptionAttribute(PresentationResources.CopyPasteRangeX_DestinationRangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CopyPasteRangeX),
            "Transpose", new DescriptionAttribute(PresentationResources.CopyPasteRangeX_TransposeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CopyPasteRangeX),
            "PasteOptions", new DescriptionAttribute(PresentationResources.CopyPasteRangeX_PasteOptionsDescription));

        // CreatePivotTableX gets five descriptions. CreatePivotTableXv2 below repeats the same
        // five member names with exactly the same resources, so a member added to or renamed on
        // one type has to be mirrored in the other block to keep both designers alike.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CreatePivotTableX),
            "DestinationRange", new DescriptionAttribute(PresentationResources.CreatePivotTableX_DestinationRangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CreatePivotTableX),
            "TableName", new DescriptionAttribute(PresentationResources.CreatePivotTableX_TableNameDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CreatePivotTableX),
           "Range", new DescriptionAttribute(PresentationResources.CreatePivotTableX_TableRangeDescription));

        // ValuesMode and LayoutRowType are the two non-range settings described for the pivot
        // creation activities. LayoutRowType reads a resource named
        // CreatePivotTableX_LayoutTooltip.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CreatePivotTableX),
            "ValuesMode", new DescriptionAttribute(PresentationResources.CreatePivotTableX_ValuesModeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CreatePivotTableX),
            "LayoutRowType", new DescriptionAttribute(PresentationResources.CreatePivotTableX_LayoutTooltip));

        // The CreatePivotTableXv2 block matches the CreatePivotTableX block above member for
        // member and resource for resource.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CreatePivotTableXv2),
            "DestinationRange", new DescriptionAttribute(PresentationResources.CreatePivotTableX_DestinationRangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CreatePivotTableXv2),
            "TableName", new DescriptionAttribute(PresentationResources.CreatePivotTableX_TableNameDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CreatePivotTableXv2),
            "Range", new DescriptionAttribute(PresentationResources.CreatePivotTableX_TableRangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CreatePivotTableXv2),
            "ValuesMode", new DescriptionAttribute(PresentationResources.CreatePivotTableX_ValuesModeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CreatePivotTableXv2),
            "LayoutRowType", new DescriptionAttribute(PresentationResources.CreatePivotTableX_LayoutTooltip));

        // PivotTableFieldX gets FieldName, Type and Function descriptions.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.PivotTableFieldX),
            "FieldName", new DescriptionAttribute(PresentationResources.PivotTableFieldX_FieldNameDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.PivotTableFieldX),
             "Type", new DescriptionAttribute(PresentationResources.PivotTableFieldX_TypeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.PivotTableFieldX),
             "Function", new DescriptionAttribute(PresentationResources.PivotTableFieldX_FunctionDescription));

        // CreateTableX gets five descriptions, including both TableName and OutTableName, which
        // are separate members with separate texts.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CreateTableX),
            "Range", new DescriptionAttribute(PresentationResources.CreateTableX_TableRangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CreateTableX),
            "TableName", new DescriptionAttribute(PresentationResources.CreateTableX_TableNameDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CreateTableX),
            "HasHeaders", new DescriptionAttribute(PresentationResources.CreateTableX_HasHeadersDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CreateTableX),
            "ReplaceExisting", new DescriptionAttribute(PresentationResources.CreateTableX_ReplaceExistingDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CreateTableX),
            "OutTableName", new DescriptionAttribute(PresentationResources.CreateTableX_OutTableNameDescription));

        // DeleteColumnX gets three descriptions. Its Range member reads a resource named
        // DeleteColumnX_SourceRangeDescription.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.DeleteColumnX),
            "Range", new DescriptionAttribute(PresentationResources.DeleteColumnX_SourceRangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.DeleteColumnX),
            "ColumnName", new DescriptionAttribute(PresentationResources.DeleteColumnX_ColumnNameDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.DeleteColumnX),
            "HasHeaders", new DescriptionAttribute(PresentationResources.DeleteColumnX_HasHeadersDescription));

        // FindFirstLastDataRowX gets ten descriptions, the most for any activity in this method
        // after TextToColumnsX. The offset, index and blank-row members are each described
        // separately.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FindFirstLastDataRowX),
            "Range", new DescriptionAttribute(PresentationResources.FindFirstLastDataRowX_SourceRangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FindFirstLastDataRowX),
            "ColumnName", new DescriptionAttribute(PresentationResources.FindFirstLastDataRowX_ColumnNameDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FindFirstLastDataRowX),
            "HasHeaders", new DescriptionAttribute(PresentationResources.FindFirstLastDataRowX_HasHeadersDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FindFirstLastDataRowX),
            "FirstRowOffset", new DescriptionAttribute(PresentationResources.FindFirstLastDataRowX_FirstRowOffsetDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FindFirstLastDataRowX),
            "LastRowOffset", new DescriptionAttribute(PresentationResources.FindFirstLastDataRowX_LastRowOffsetDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FindFirstLastDataRowX),
            "FirstRowIndex", new DescriptionAttribute(PresentationResources.FindFirstLastDataRowX_FirstRowIndexDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FindFirstLastDataRowX),
            "LastRowIndex", new DescriptionAttribute(PresentationResources.FindFirstLastDataRowX_LastRowIndexDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FindFirstLastDataRowX),
            "BlankRowsToSkip", new DescriptionAttribute(PresentationResources.FindFirstLastDataRowX_BlankRowsToSkipDescription));

        // ConfigureLastRowAs reads an Activity_FindFirstLastDataRow_Property_… resource without X,
        // unlike the FindFirstLastDataRowX_ resources around it.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FindFirstLastDataRowX),
            "ConfigureLastRowAs", new DescriptionAttribute(PresentationResources.Activity_FindFirstLastDataRow_Property_ConfigureLastRowAs_Description));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FindFirstLastDataRowX),
            "VisibleRowsOnly", new DescriptionAttribute(PresentationResources.FindFirstLastDataRowX_VisibleRowsOnlyDescription));

        // DeleteRowsX gets four descriptions: Range, DeleteRowsOption, RowPositions and
        // HasHeaders.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.DeleteRowsX),
            "Range", new DescriptionAttribute(PresentationResources.DeleteRowsX_RangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.DeleteRowsX),
            "DeleteRowsOption", new DescriptionAttribute(PresentationResources.DeleteRowsX_DeleteRowsOptionDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.DeleteRowsX),
            "RowPositions", new DescriptionAttribute(PresentationResources.DeleteRowsX_RowPositionsDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.DeleteRowsX),
            "HasHeaders", new DescriptionAttribute(PresentationResources.DeleteRowsX_HasHeadersDescription));




        // DeleteSheetX describes only Sheet.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.DeleteSheetX),
          "Sheet", new DescriptionAttribute(PresentationResources.DeleteSheetX_SheetDescription));

        // DuplicateSheetX gets SheetToDuplicate and NewSheetName descriptions.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.DuplicateSheetX),
            "SheetToDuplicate", new DescriptionAttribute(PresentationResources.DuplicateSheetX_SheetToDuplicateDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.DuplicateSheetX),
            "NewSheetName", new DescriptionAttribute(PresentationResources.DuplicateSheetX_NewSheetNameDescription));

        // ExcelForEachRowX gets four descriptions from ExcelForEachRow_ resources without X.
        // ExcelForEachRow, which shares its type-level text, gets none here.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelForEachRowX),
            "Range", new DescriptionAttribute(PresentationResources.ExcelForEachRow_RangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelForEachRowX),
            "HasHeaders", new DescriptionAttribute(PresentationResources.ExcelForEachRow_HasHeadersDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelForEachRowX),
            "EmptyRowBehavior", new DescriptionAttribute(PresentationResources.ExcelForEachRow_EmptyRowBehaviorDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelForEachRowX),
            "SaveAfterEachRow", new DescriptionAttribute(PresentationResources.ExcelForEachRow_SaveAfterEachRowDescription));

        // ExecuteMacroX gets three descriptions. Its arguments are described separately on
        // ExecuteMacroArgumentX's ArgumentValue.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExecuteMacroX),
            "Workbook", new DescriptionAttribute(PresentationResources.ExecuteMacroX_WorkbookDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExecuteMacroX),
            "MacroName", new DescriptionAttribute(PresentationResources.ExecuteMacroX_MacroNameDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExecuteMacroX),
            "Result", new DescriptionAttribute(PresentationResources.ExecuteMacroX_ResultDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExecuteMacroArgumentX),
            "ArgumentValue", new DescriptionAttribute(PresentationResources.ExecuteMacroArgumentX_ArgumentValueDescription));

        // InvokeVBAX gets four descriptions. Its Result member reads
        // InvokeVBAX_OutputToDescription. The argument type's ArgumentValue reuses the text
        // already used for that type's own description.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InvokeVBAX),
           "Workbook", new DescriptionAttribute(PresentationResources.InvokeVBAX_WorkbookDescription));
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InvokeVBAX),
            "CodeFilePath", new DescriptionAttribute(PresentationResources.InvokeVBAX_CodeFilePathDescription));
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InvokeVBAX),
            "EntryMethodName", new DescriptionAttribute(PresentationResources.InvokeVBAX_EntryMethodNameDescription));
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InvokeVBAX),
            "Result", new DescriptionAttribute(PresentationResources.InvokeVBAX_OutputToDescription));
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InvokeVBAArgumentX),
            "ArgumentValue", new DescriptionAttribute(PresentationResources.InvokeVBAArgumentX_ArgumentValueDescription));

        // FillRangeX gets Value and DestinationRange descriptions.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FillRangeX),
            "Value", new DescriptionAttribute(PresentationResources.FillRangeX_ValueDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FillRangeX),
            "DestinationRange", new DescriptionAttribute(PresentationResources.FillRangeX_DestinationRangeDescription));

        // FilterX gets three descriptions: ColumnName, Range and ClearFilter.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FilterX),
            "ColumnName", new DescriptionAttribute(PresentationResources.FilterX_ColumnNameDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FilterX),
            "Range", new DescriptionAttribute(PresentationResources.FilterX_RangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FilterX),
            "ClearFilter", new DescriptionAttribute(PresentationResources.FilterX_ClearFilterDescription));

        // FilterPivotTableX gets three descriptions, all from resources named
        // FilterPivotTable…_Tooltip.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FilterPivotTableX),
            "Table", new DescriptionAttribute(PresentationResources.FilterPivotTableSource_Tooltip));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FilterPivotTableX),
         "ColumnName", new DescriptionAttribute(PresentationResources.FilterPivotTableColumnName_Tooltip));

        // A second call for the same member adds a MetadataInfoAttribute next to the description
        // rather than replacing it, so ColumnName carries both. The Key string is matched exactly
        // by whatever reads it, and nothing here checks it.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FilterPivotTableX),
        "ColumnName", new MetadataInfoAttribute() { Key = "ExcelAutoCompleteService:FilterPivotTableColumnName" });

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FilterPivotTableX),
            "ClearFilter", new DescriptionAttribute(PresentationResources.FilterPivotTableClearFilter_Tooltip));

        // FormatRangeX describes only Range.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FormatRangeX),
            "Range", new DescriptionAttribute(PresentationResources.FormatRangeX_RangeDescription));

        // InsertColumnX gets five descriptions: HasHeaders, RelativeColumnName, RelativePosition,
        // NewColumnName and Range.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertColumnX),
            "HasHeaders", new DescriptionAttribute(PresentationResources.InsertColumnX_HasHeadersDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertColumnX),
            "RelativeColumnName", new DescriptionAttribute(PresentationResources.InsertColumnX_RelativeColumnNameDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertColumnX),
            "RelativePosition", new DescriptionAttribute(PresentationResources.InsertColumnX_RelativePositionDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertColumnX),
            "NewColumnName", new DescriptionAttribute(PresentationResources.InsertColumnX_NewColumnNameDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertColumnX),
            "Range", new DescriptionAttribute(PresentationResources.InsertColumnX_RangeDescription));
        // Top, Left, ChartHeight and ChartWidth each read their own InsertExcelChartX_ resource.
        // They are the chart placement and size members of this activity.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertExcelChartX),
            "Top", new DescriptionAttribute(PresentationResources.InsertExcelChartX_TopDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertExcelChartX),
            "Left", new DescriptionAttribute(PresentationResources.InsertExcelChartX_LeftDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertExcelChartX),
            "ChartHeight", new DescriptionAttribute(PresentationResources.InsertExcelChartX_ChartHeightDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertExcelChartX),
            "ChartWidth", new DescriptionAttribute(PresentationResources.InsertExcelChartX_ChartWidthDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertExcelChartX),
            "Range", new DescriptionAttribute(PresentationResources.InsertExcelChartX_RangeDescription));

        // InsertedChart, ChartType, ChartCategory and InsertIntoSheet complete the
        // InsertExcelChartX set. ChartType reads InsertExcelChartX_ChartDescription and
        // ChartCategory reads InsertExcelChartX_ChartTypeDescription.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertExcelChartX),
            "InsertedChart", new DescriptionAttribute(PresentationResources.InsertExcelChartX_InsertedChartDescription));

          builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertExcelChartX),
            "ChartType", new DescriptionAttribute(PresentationResources.InsertExcelChartX_ChartDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertExcelChartX),
            "ChartCategory", new DescriptionAttribute(PresentationResources.InsertExcelChartX_ChartTypeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertExcelChartX),
            "InsertIntoSheet", new DescriptionAttribute(PresentationResources.InsertExcelChartX_InsertIntoSheetDescription));

        // InsertRowsX gets five descriptions. The member name NbOfRows is used as the property is
        // spelled, and SpecificIndex has its own text alongside InsertPosition.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertRowsX),
            "Range", new DescriptionAttribute(PresentationResources.InsertRowsX_RangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertRowsX),
            "NbOfRows", new DescriptionAttribute(PresentationResources.InsertRowsX_NbOfRowsDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertRowsX),
            "InsertPosition", new DescriptionAttribute(PresentationResources.InsertRowsX_InsertPositionDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertRowsX),
            "SpecificIndex", new DescriptionAttribute(PresentationResources.InsertRowsX_SpecificIndexDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertRowsX),
            "HasHeaders", new DescriptionAttribute(PresentationResources.InsertRowsX_HasHeadersDescription));

        // InsertSheetX gets Workbook and Name descriptions.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertSheetX),
            "Workbook", new DescriptionAttribute(PresentationResources.InsertSheetX_WorkbookDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.InsertSheetX),
            "Name", new DescriptionAttribute(PresentationResources.InsertSheetX_NameDescription));

        // RefreshPivotTableX's Table gets a description here and a MetadataInfoAttribute in the
        // next call. As with FilterPivotTableX, both attributes sit on the same member.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.RefreshPivotTableX),
            "Table", new DescriptionAttribute(PresentationResources.RefreshPivotTableX_TableDescription));

        // The Key differs from FilterPivotTableX's key and must match its consumer exactly.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.RefreshPivotTableX),
            "Table", new MetadataInfoAttribute() { Key = "ExcelAutoCompleteService:RefreshAllPivotTables" });

        // LayoutRowType here reads RefreshPivotTableX_LayoutTooltip, a resource separate from the
        // one CreatePivotTableX uses for its member of the same name.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.RefreshPivotTableX),
           "LayoutRowType", new DescriptionAttribute(PresentationResources.RefreshPivotTableX_LayoutTooltip));

        // RenameSheetX gets From and To descriptions.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.RenameSheetX),
            "From", new DescriptionAttribute(PresentationResources.RenameSheetX_FromDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.RenameSheetX),
            "To", new DescriptionAttribute(PresentationResources.RenameSheetX_ToDescription));

        // SaveExcelFileX describes only Workbook; SaveExcelFileAsX below has its own four-member
        // block.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.SaveExcelFileX),
            "Workbook", new DescriptionAttribute(PresentationResources.SaveExcelFileX_WorkbookDescription));

        // SaveAsPdfX gets six descriptions, covering the workbook, the output path, the page
        // range, the quality and whether to replace an existing file.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.SaveAsPdfX),
            "Workbook", new DescriptionAttribute(PresentationResources.SaveAsPdfX_WorkbookDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.SaveAsPdfX),
            "DestinationPdfPath", new DescriptionAttribute(PresentationResources.SaveAsPdfX_DestinationPdfPathDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.SaveAsPdfX),
            "StartPage", new DescriptionAttribute(PresentationResources.SaveAsPdfX_StartPageDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.SaveAsPdfX),
            "EndPage", new DescriptionAttribute(PresentationResources.SaveAsPdfX_EndPageDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.SaveAsPdfX),
            "SaveQuality", new DescriptionAttribute(PresentationResources.SaveAsPdfX_SaveQualityDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.SaveAsPdfX),
            "ReplaceExisting", new DescriptionAttribute(PresentationResources.SaveAsPdfX_ReplaceExistingDescription));

        // SortColumnX is the only type here that gets DisplayNameAttribute as well as a
        // description. ColumnName and SortDirection each take two calls, one for the label and one
        // for the description, and both attributes end up on the same member.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.SortColumnX),
           "ColumnName", new DisplayNameAttribute(PresentationResources.SortByColumnNameLabel));
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.SortColumnX),
            "ColumnName", new DescriptionAttribute(PresentationResources.SortColumnX_ColumnNameDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.SortColumnX),
           "SortDirection", new DisplayNameAttribute(PresentationResources.SortDirectionLabel));
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.SortColumnX),
            "SortDirection", new DescriptionAttribute(PresentationResources.SortColumnX_SortDirectionDescription));

        // SortX describes only Range; the per-column settings are described on SortColumnX above.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.SortX),
            "Range", new DescriptionAttribute(PresentationResources.SortX_RangeDescription));

        // TextToColumnsX gets twelve descriptions: the source and destination ranges, ParsingType,
        // a fixed-width setting, five SplitBy flags and the OtherSeparator,
        // ConsecutiveOperatorsAsOne and TextQualifier options.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.TextToColumnsX),
            "SourceRange", new DescriptionAttribute(PresentationResources.TextToColumnsX_SourceRangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.TextToColumnsX),
            "DestinationRange", new DescriptionAttribute(PresentationResources.TextToColumnsX_DestinationRangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.TextToColumnsX),
            "ParsingType", new DescriptionAttribute(PresentationResources.TextToColumnsX_ParsingTypeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.TextToColumnsX),
           "NumberOfCharactersPerColumn", new DescriptionAttribute(PresentationResources.TextToColumnsX_NumberOfCharactersPerColumnDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.TextToColumnsX),
           "SplitByTabs", new DescriptionAttribute(PresentationResources.TextToColumnsX_SplitByTabsDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.TextToColumnsX),
           "SplitBySemicolon", new DescriptionAttribute(PresentationResources.TextToColumnsX_SplitBySemicolonDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.TextToColumnsX),
           "SplitByComma", new DescriptionAttribute(PresentationResources.TextToColumnsX_SplitByCommaDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.TextToColumnsX),
            "SplitBySpace", new DescriptionAttribute(PresentationResources.TextToColumnsX_SplitBySpaceDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.TextToColumnsX),
            "SplitByOther", new DescriptionAttribute(PresentationResources.TextToColumnsX_SplitByOtherDescription));

        // OtherSeparator is described separately from SplitByOther, since the flag and the
        // separator text are different members.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.TextToColumnsX),
           "OtherSeparator", new DescriptionAttribute(PresentationResources.TextToColumnsX_OtherSeparatorDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.TextToColumnsX),
           "ConsecutiveOperatorsAsOne", new DescriptionAttribute(PresentationResources.TextToColumnsX_ConsecutiveOperatorsAsOneDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.TextToColumnsX),
           "TextQualifier", new DescriptionAttribute(PresentationResources.TextToColumnsX_TextQualifierDescription));

        // VLookupX gets five descriptions, and LookupX below gets four. Although both have
        // SourceRange, Label and Value members, each reads its own resources.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.VLookupX),
            "SourceRange", new DescriptionAttribute(PresentationResources.VLookupX_SourceRangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.VLookupX),
            "Label", new DescriptionAttribute(PresentationResources.VLookupX_LabelDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.VLookupX),
            "ColumnIndex", new DescriptionAttribute(PresentationResources.VLookupX_ColumnIndexDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.VLookupX),
            "ExactMatch", new DescriptionAttribute(PresentationResources.VLookupX_ExactMatchDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.VLookupX),
            "Value", new DescriptionAttribute(PresentationResources.VLookupX_ValueDescription));


        // LookupX's ResultRange has no counterpart on VLookupX, which uses ColumnIndex instead.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.LookupX),
            "SourceRange", new DescriptionAttribute(PresentationResources.LookupX_SourceRangeDescription));
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.LookupX),
            "ResultRange", new DescriptionAttribute(PresentationResources.LookupX_ResultRangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.LookupX),
            "Label", new DescriptionAttribute(PresentationResources.LookupX_LabelDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.LookupX),
            "Value", new DescriptionAttribute(PresentationResources.LookupX_ValueDescription));

        // MatchFunctionX gets four descriptions, all from resources named …Tooltip and all wrapped
        // in DescriptionAttribute.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.MatchFunctionX),
            "ValueToMatch", new DescriptionAttribute(PresentationResources.MatchFunctionX_ValueToMatchTooltip));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.MatchFunctionX),
            "InRange", new DescriptionAttribute(PresentationResources.MatchFunctionX_InRangeTooltip));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.MatchFunctionX),
            "MatchFunctionType", new DescriptionAttribute(PresentationResources.MatchFunctionX_MatchTypeTooltip));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.MatchFunctionX),
            "SaveTo", new DescriptionAttribute(PresentationResources.MatchFunctionX_SaveToTooltip));

        // WriteCellX gets Cell, Value and AutoIncrementRow descriptions.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.WriteCellX),
            "Cell", new DescriptionAttribute(PresentationResources.WriteCellX_CellDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.WriteCellX),
            "Value", new DescriptionAttribute(PresentationResources.WriteCellX_ValueDescription));

         builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.WriteCellX),
             "AutoIncrementRow", new DescriptionAttribute(PresentationResources.WriteCellX_AutoIncrementRowDescription));

        // SaveExcelFileAsX gets four descriptions. SaveAsFileType reads …_FileTypeTooltip and
        // FilePath reads …_SaveAsFileTooltip, so the resource names do not follow the member
        // names.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.SaveExcelFileAsX),
           "Workbook", new DescriptionAttribute(PresentationResources.SaveExcelFileAsX_WorkbookTooltip));
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.SaveExcelFileAsX),
            "SaveAsFileType", new DescriptionAttribute(PresentationResources.SaveExcelFileAsX_FileTypeTooltip));
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.SaveExcelFileAsX),
            "FilePath", new DescriptionAttribute(PresentationResources.SaveExcelFileAsX_SaveAsFileTooltip));
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.SaveExcelFileAsX),
            "ReplaceExisting", new DescriptionAttribute(PresentationResources.SaveExcelFileAsX_ReplaceExistingTooltip));

        // ChangePivotTableDataSourceX gets two descriptions. The member is NewSourceRange while
        // the resource is ChangePivotTableDataSourceX_NewSourceDescription.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ChangePivotTableDataSourceX),
            "PivotTable", new DescriptionAttribute(PresentationResources.ChangePivotTableDataSourceX_PivotTableDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ChangePivotTableDataSourceX),
            "NewSourceRange", new DescriptionAttribute(PresentationResources.ChangePivotTableDataSourceX_NewSourceDescription));

        // ReadCellValueX gets three descriptions, including GetFormattedText. ReadCellFormulaX
        // below gets only Cell and SaveTo.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ReadCellValueX),
            "Cell", new DescriptionAttribute(PresentationResources.ReadCellValueX_CellDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ReadCellValueX),
            "GetFormattedText", new DescriptionAttribute(PresentationResources.ReadCellValueX_GetFormattedTextDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ReadCellValueX),
            "SaveTo", new DescriptionAttribute(PresentationResources.ReadCellValueX_SaveToDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ReadCellFormulaX),
            "Cell", new DescriptionAttribute(PresentationResources.ReadCellFormulaX_CellDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ReadCellFormulaX),
           "SaveTo", new DescriptionAttribute(PresentationResources.ReadCellFormulaX_SaveToDescription));

         // GetCellColorX is unqualified here as in the Activities region. Its Cell and OutputColor
         // members read resources named GetExcelColorX_…, not GetCellColorX_….
         builder.AddCustomAttributes(typeof(GetCellColorX),
           "Cell", new DescriptionAttribute(PresentationResources.GetExcelColorX_CellDescription));

         builder.AddCustomAttributes(typeof(GetCellColorX),
           "OutputColor", new DescriptionAttribute(PresentationResources.GetExcelColorX_ColorDescription));

         // ForEachSheetX describes only Workbook.
         builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ForEachSheetX),
            "Workbook", new DescriptionAttribute(PresentationResources.ForEachSheetX_WorkbookDescription));

        // ClearRangeX gets TargetRange and HasHeaders descriptions.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ClearRangeX),
            "TargetRange", new DescriptionAttribute(PresentationResources.ClearRangeX_TargetRangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ClearRangeX),
            "HasHeaders", new DescriptionAttribute(PresentationResources.ClearRangeX_HasHeadersDescription));

        // WriteRangeX gets four descriptions: Source, Destination, Append and ExcludeHeaders.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.WriteRangeX),
            "Source", new DescriptionAttribute(PresentationResources.WriteRangeX_SourceDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.WriteRangeX),
            "Destination", new DescriptionAttribute(PresentationResources.WriteRangeX_DestinationDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.WriteRangeX),
            "Append", new DescriptionAttribute(PresentationResources.WriteRangeX_AppendDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.WriteRangeX),
            "ExcludeHeaders", new DescriptionAttribute(PresentationResources.WriteRangeX_ExcludeHeadersDescription));

        // CopyChartToClipboardX's Chart reads CopyChartToClipboard_ChartDescription without X.
        // UpdateChartX's Chart below reads an UpdateChartX_ resource.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CopyChartToClipboardX),
            "Chart", new DescriptionAttribute(PresentationResources.CopyChartToClipboard_ChartDescription));

        // RefreshDataConnectionsX's Workbook reads RefreshDataConnectionsWorkbookDescription, with
        // no underscore or X.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.RefreshDataConnectionsX),
            "Workbook", new DescriptionAttribute(PresentationResources.RefreshDataConnectionsWorkbookDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.UpdateChartX),
            "Chart", new DescriptionAttribute(PresentationResources.UpdateChartX_ChartDescription));

        // The ChartModifications types get property descriptions here but no type-level text
        // anywhere in this method. ModifyChartTitleModification gets Title and ShowTitle.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ChartModifications.ModifyChartTitleModification),
            "Title", new DescriptionAttribute(PresentationResources.ModifyChartTitle_TitleDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ChartModifications.ModifyChartTitleModification),
            "ShowTitle", new DescriptionAttribute(PresentationResources.ModifyChartTitle_ShowTitleDescription));

        // ChangeDataRangeModification describes only Range.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ChartModifications.ChangeDataRangeModification),
            "Range", new DescriptionAttribute(PresentationResources.ChangeDataRange_RangeDescription));

        // UpdateAxisTitleModification has Title and ShowTitle members like
        // ModifyChartTitleModification. Because attributes are keyed by type and member, each type
        // needs its own calls, and each reads its own resources.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ChartModifications.UpdateAxisTitleModification),
            "Axis", new DescriptionAttribute(PresentationResources.UpdateAxisTitle_AxisDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ChartModifications.UpdateAxisTitleModification),
            "ShowTitle", new DescriptionAttribute(PresentationResources.UpdateAxisTitle_ShowTitleDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ChartModifications.UpdateAxisTitleModification),
            "Title", new DescriptionAttribute(PresentationResources.UpdateAxisTitle_TitleDescription));

        // UpdateAxisBoundsModification gets Axis, MinBound and MaxBound descriptions.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ChartModifications.UpdateAxisBoundsModification),
            "Axis", new DescriptionAttribute(PresentationResources.UpdateAxisBounds_AxisDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ChartModifications.UpdateAxisBoundsModification),
            "MinBound", new DescriptionAttribute(PresentationResources.UpdateAxisBounds_MinBoundDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ChartModifications.UpdateAxisBoundsModification),
            "MaxBound", new DescriptionAttribute(PresentationResources.UpdateAxisBounds_MaxBoundDescription));

        // The legend and data label modifications each have a single boolean-named member. Both
        // read long Activity_…_Property_…_Description resources.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ChartModifications.ShowHideLegendModification),
            "ShowLegend", new DescriptionAttribute(PresentationResources.Activity_ShowHideLegendModification_Property_ShowLegend_Description));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ChartModifications.ShowHideDataLabelsModification),
            "ShowDataLabels", new DescriptionAttribute(PresentationResources.Activity_ShowHideDataLabelsModification_Property_ShowDataLabels_Description));

        // FindReplaceValueX gets eight descriptions, all in the TypeX_Member_Description style.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FindReplaceValueX),
            "Operation", new DescriptionAttribute(PresentationResources.FindReplaceValueX_Operation_Description));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FindReplaceValueX),
            "WhereToSearch", new DescriptionAttribute(PresentationResources.FindReplaceValueX_WhereToSearch_Description));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FindReplaceValueX),
            "ValueToFind", new DescriptionAttribute(PresentationResources.FindReplaceValueX_ValueToFind_Description));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FindReplaceValueX),
            "ReplaceWith", new DescriptionAttribute(PresentationResources.FindReplaceValueX_ReplaceWith_Description));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FindReplaceValueX),
            "LookIn", new DescriptionAttribute(PresentationResources.FindReplaceValueX_LookIn_Description));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FindReplaceValueX),
            "MatchCase", new DescriptionAttribute(PresentationResources.FindReplaceValueX_MatchCase_Description));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FindReplaceValueX),
            "MatchEntireCellContents", new DescriptionAttribute(PresentationResources.FindReplaceValueX_MatchEntireCellContents_Description));

        // FoundAt is the last FindReplaceValueX member described here.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.FindReplaceValueX),
            "FoundAt", new DescriptionAttribute(PresentationResources.FindReplaceValueX_FoundAt_Description));

        // ReadRangeX gets five descriptions, including VisibleOnly and ReadFormatting.
        // ExcelApplicationCard above also has a ReadFormatting member, but with its own text.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ReadRangeX),
            "Range", new DescriptionAttribute(PresentationResources.ReadRangeX_RangeDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ReadRangeX),
            "HasHeaders", new DescriptionAttribute(PresentationResources.ReadRangeX_HasHeadersDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ReadRangeX),
            "VisibleOnly", new DescriptionAttribute(PresentationResources.ReadRangeX_VisibleOnlyDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ReadRangeX),
            "ReadFormatting", new DescriptionAttribute(PresentationResources.ReadRangeX_ReadFormattingDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ReadRangeX),
            "SaveTo", new DescriptionAttribute(PresentationResources.ReadRangeX_SaveToDescription));

        // SelectRangeX and GetSelectedRangeX must be qualified with Windows.Business here, as in
        // their type registrations.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Windows.Business.SelectRangeX),
            "Range", new DescriptionAttribute(PresentationResources.SelectRangeX_Range_Description));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Windows.Business.GetSelectedRangeX),
            "Workbook", new DescriptionAttribute(PresentationResources.GetSelectedRangeX_Workbook_Description));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Windows.Business.GetSelectedRangeX),
            "Range", new DescriptionAttribute(PresentationResources.GetSelectedRangeX_Range_Description));

        // ProtectSheetX gets four descriptions, with separate texts for Password and
        // SecurePassword.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ProtectSheetX),
            "Sheet", new DescriptionAttribute(PresentationResources.ProtectSheetX_SheetDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ProtectSheetX),
            "Password", new DescriptionAttribute(PresentationResources.ProtectSheetX_PasswordDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ProtectSheetX),
            "AdditionalPermissions", new DescriptionAttribute(PresentationResources.ProtectSheetX_AdditionalPermissionsDescription));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ProtectSheetX),
            "SecurePassword", new DescriptionAttribute(PresentationResources.ProtectSheetX_SecurePasswordDescription));

        // UnprotectSheetX gets three descriptions from Activity_UnprotectSheetX_Property_…
        // resources. None of them is shared with ProtectSheetX's same-named members.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.UnprotectSheetX),
            "Sheet", new DescriptionAttribute(PresentationResources.Activity_UnprotectSheetX_Property_Sheet_Description));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.UnprotectSheetX),
            "Password", new DescriptionAttribute(PresentationResources.Activity_UnprotectSheetX_Property_Password_Description));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.UnprotectSheetX),
            "SecurePassword", new DescriptionAttribute(PresentationResources.Activity_UnprotectSheetX_Property_SecurePassword_Description));

        // ExcelProcessScopeX gets eight descriptions, covering alerts, handling of an existing
        // process, file conflicts, launch method and timeout, process mode, window visibility and
        // macro settings. This is the last registration before the inner region and then the outer
        // Properties region close.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelProcessScopeX),
            "DisplayAlerts", new DescriptionAttribute(PresentationResources.Activity_ExcelProcessScopeX_Property_DisplayAlerts_Description));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelProcessScopeX),
            "ExistingProcessAction", new DescriptionAttribute(PresentationResources.Activity_ExcelProcessScopeX_Property_ExistingProcessAction_Description));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelProcessScopeX),
            "FileConflictResolution", new DescriptionAttribute(PresentationResources.Activity_ExcelProcessScopeX_Property_FileConflictResolution_Description));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelProcessScopeX),
            "LaunchMethod", new DescriptionAttribute(PresentationResources.Activity_ExcelProcessScopeX_Property_LaunchMethod_Description));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelProcessScopeX),
            "LaunchTimeout", new DescriptionAttribute(PresentationResources.Activity_ExcelProcessScopeX_Property_LaunchTimeout_Description));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelProcessScopeX),
            "ProcessMode", new DescriptionAttribute(PresentationResources.Activity_ExcelProcessScopeX_Property_ProcessMode_Description));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelProcessScopeX),
            "ShowExcelWindow", new DescriptionAttribute(PresentationResources.Activity_ExcelProcessScopeX_Property_ShowExcelWindow_Description));

        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelProcessScopeX),
            "MacroSettings", new DescriptionAttribute(PresentationResources.Activity_ExcelProcessScopeX_Property_MacroSettings_Description));

        #endregion
        #endregion
    }
}
