/*
 * Attaches design-time metadata to workflow activity types through a
 * System.Activities.Presentation AttributeTableBuilder. A DesignerAttribute tells the workflow
 * designer which designer class renders an activity, and a CategoryAttribute places the activity
 * under a dotted category path. AddDesigners is static and touches only the builder it receives.
 * SetCategories is an instance method because it also passes the Profile member to the shared
 * category helpers. Designer and category registration are independent, so a type can get one
 * without the other, and nothing added here reaches the designer until the builder's table is
 * created and added to the metadata store.
 */
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.ComponentModel;
using UiPath.CSV.Activities;
using UiPath.CSV.Activities.Design;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Business.ChartModifications;
using UiPath.Excel.Activities.Design.Business;
using UiPath.Excel.Activities.Design.CSV;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Windows.Business;
using UiPath.Shared.Activities.Design;
using UiPath.Shared.Activities.Services;

namespace UiPath.Excel.Activities.Design;

public partial class DesignerMetadata : DesignerMetadataBase, IRegisterMetadata
{
    /// <summary>
    /// Binds activity types to designer classes, one call per activity. Several activities share
    /// one designer. ExcelReadCell, ExcelReadCellFormula and ExcelGetCellColor all use
    /// ReadCellDesigner, and the sort, filter, delete column and insert column table activities all
    /// use ColumnTableDesigner. A change to a shared designer therefore shows up in every activity
    /// bound to it.
    /// </summary>
    private static void AddDesigners(AttributeTableBuilder builder)
    {
        //ExcelApplicationScope
        builder.AddCustomAttributes(typeof(ExcelApplicationScope), new DesignerAttribute(typeof(ExcelApplicationScopeDesigner)));
        // Every Excel-prefixed activity from ExcelApplicationScope through
        // ExcelRemoveDuplicatesRange also gets a category in SetCategories. When adding an
        // activity to this group, keep both lists in step.
        builder.AddCustomAttributes(typeof(ExcelAppendRange), new DesignerAttribute(typeof(AppendRangeDesigner)));
        builder.AddCustomAttributes(typeof(ExcelReadRange), new DesignerAttribute(typeof(ReadRangeDesigner)));
        builder.AddCustomAttributes(typeof(ExcelSelectRange), new DesignerAttribute(typeof(SelectRangeDesigner)));
        builder.AddCustomAttributes(typeof(ExcelReadCell), new DesignerAttribute(typeof(ReadCellDesigner)));
        // ExcelReadCellFormula gets the same ReadCellDesigner as ExcelReadCell on the line above,
        // not a formula-specific designer.
        builder.AddCustomAttributes(typeof(ExcelReadCellFormula), new DesignerAttribute(typeof(ReadCellDesigner)));
        // ExcelReadRow and ExcelReadColumn share ReadArrayDesigner.
        builder.AddCustomAttributes(typeof(ExcelReadRow), new DesignerAttribute(typeof(ReadArrayDesigner)));
        builder.AddCustomAttributes(typeof(ExcelReadColumn), new DesignerAttribute(typeof(ReadArrayDesigner)));
        builder.AddCustomAttributes(typeof(ExcelWriteRange), new DesignerAttribute(typeof(WriteRangeDesigner)));
        builder.AddCustomAttributes(typeof(ExcelWriteCell), new DesignerAttribute(typeof(WriteCellDesigner)));
        builder.AddCustomAttributes(typeof(ExecuteMacro), new DesignerAttribute(typeof(ExecuteMacroDesigner)));
        // ColumnTableDesigner is bound here and again to ExcelFilterTable, ExcelDeleteColumn and
        // ExcelInsertColumn, which gives four activities one designer.
        builder.AddCustomAttributes(typeof(ExcelSortTable), new DesignerAttribute(typeof(ColumnTableDesigner)));
        builder.AddCustomAttributes(typeof(ExcelFilterTable), new DesignerAttribute(typeof(ColumnTableDesigner)));
        // ExcelGetTableRange sits in the same table category as its neighbours but is bound to
        // ReadTableDesigner, not ColumnTableDesigner.
        builder.AddCustomAttributes(typeof(ExcelGetTableRange), new DesignerAttribute(typeof(ReadTableDesigner)));
        builder.AddCustomAttributes(typeof(ExcelDeleteColumn), new DesignerAttribute(typeof(ColumnTableDesigner)));
        builder.AddCustomAttributes(typeof(ExcelInsertColumn), new DesignerAttribute(typeof(ColumnTableDesigner)));
        builder.AddCustomAttributes(typeof(ExcelCloseWorkbook), new DesignerAttribute(typeof(CloseWorkbookDesigner)));
        builder.AddCustomAttributes(typeof(ExcelGetCellColor), new DesignerAttribute(typeof(ReadCellDesigner)));
        // ExcelSetRangeColor and ExcelSaveWorkbook are both given the EmptyActivity type as their
        // designer, not a designer class of their own.
        builder.AddCustomAttributes(typeof(ExcelSetRangeColor), new DesignerAttribute(typeof(EmptyActivity)));
        builder.AddCustomAttributes(typeof(ExcelSaveWorkbook), new DesignerAttribute(typeof(EmptyActivity)));
        builder.AddCustomAttributes(typeof(InvokeVBA), new DesignerAttribute(typeof(InvokeVBADesigner)));
        builder.AddCustomAttributes(typeof(ExcelCreateTable), new DesignerAttribute(typeof(CreateTableDesigner)));
        builder.AddCustomAttributes(typeof(ExcelCreatePivotTable), new DesignerAttribute(typeof(CreatePivotTableDesigner)));
        builder.AddCustomAttributes(typeof(ExcelRefreshPivotTable), new DesignerAttribute(typeof(RefreshPivotTableDesigner)));
        builder.AddCustomAttributes(typeof(ExcelAutoFillRange), new DesignerAttribute(typeof(AutoFillRangeDesigner)));
        builder.AddCustomAttributes(typeof(ExcelLookUpRange), new DesignerAttribute(typeof(LookupRangeDesigner)));
        builder.AddCustomAttributes(typeof(ExcelRemoveDuplicatesRange), new DesignerAttribute(typeof(RemoveDuplicatesRangeDesigner)));

        // The ten unprefixed activities from AppendRange through CreateTable get Xlsx designers
        // here. In SetCategories they get the workbook category instead of an Excel one, and both
        // lists name the same ten types.
        builder.AddCustomAttributes(typeof(AppendRange), new DesignerAttribute(typeof(AppendRangeXlsxDesigner)));
        builder.AddCustomAttributes(typeof(ReadCell), new DesignerAttribute(typeof(ReadCellXlsxDesigner)));
        // ReadCell and ReadCellFormula share ReadCellXlsxDesigner, the same pairing their
        // Excel-prefixed counterparts have with ReadCellDesigner.
        builder.AddCustomAttributes(typeof(ReadCellFormula), new DesignerAttribute(typeof(ReadCellXlsxDesigner)));
        // ReadColumn and ReadRow share ReadArrayXlsxDesigner, matching the ExcelReadRow and
        // ExcelReadColumn pair above.
        builder.AddCustomAttributes(typeof(ReadColumn), new DesignerAttribute(typeof(ReadArrayXlsxDesigner)));
        builder.AddCustomAttributes(typeof(ReadRow), new DesignerAttribute(typeof(ReadArrayXlsxDesigner)));
        builder.AddCustomAttributes(typeof(ReadRange), new DesignerAttribute(typeof(ReadRangeXlsxDesigner)));
        builder.AddCustomAttributes(typeof(GetTableRange), new DesignerAttribute(typeof(GetTableRangeXlsxDesigner)));
        builder.AddCustomAttributes(typeof(WriteCell), new DesignerAttribute(typeof(WriteCellXlsxDesigner)));
        builder.AddCustomAttributes(typeof(WriteRange), new DesignerAttribute(typeof(WriteRangeXlsxDesigner)));
        builder.AddCustomAttributes(typeof(CreateTable), new DesignerAttribute(typeof(CreateTableXlsxDesigner)));

        // Business
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.ExcelApplicationCard), new DesignerAttribute(typeof(UiPath.Excel.Activities.Design.Business.ExcelApplicationCardDesigner)));
        // ExcelForEachRow is bound to ExcelForEachRowXDesigner, the same designer that
        // ExcelForEachRowX gets on the next line.
        builder.AddCustomAttributes(typeof(ExcelForEachRow), new DesignerAttribute(typeof(ExcelForEachRowXDesigner)));
        builder.AddCustomAttributes(typeof(ExcelForEachRowX), new DesignerAttribute(typeof(ExcelForEachRowXDesigner)));
        builder.AddCustomAttributes(typeof(CreateTableX), new DesignerAttribute(typeof(CreateTableXDesigner)));
        builder.AddCustomAttributes(typeof(RefreshPivotTableX), new DesignerAttribute(typeof(RefreshPivotTableXDesigner)));
        builder.AddCustomAttributes(typeof(CopyPasteRangeX), new DesignerAttribute(typeof(CopyPasteRangeXDesigner)));
        builder.AddCustomAttributes(typeof(AppendRangeX), new DesignerAttribute(typeof(AppendRangeXDesigner)));
        builder.AddCustomAttributes(typeof(WriteCellX), new DesignerAttribute(typeof(WriteCellXDesigner)));
        builder.AddCustomAttributes(typeof(VLookupX), new DesignerAttribute(typeof(VLookupXDesigner)));
        builder.AddCustomAttributes(typeof(LookupX), new DesignerAttribute(typeof(LookupXDesigner)));
        builder.AddCustomAttributes(typeof(MatchFunctionX), new DesignerAttribute(typeof(MatchFunctionXDesigner)));
        // The pivot table activity types are fully qualified with the Business namespace.
        // CreatePivotTableX and CreatePivotTableXv2 are registered separately, each with its own
        // designer.
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CreatePivotTableX),    new DesignerAttribute(typeof(ExcelCreatePivotTableXDesigner)));
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.CreatePivotTableXv2), new DesignerAttribute(typeof(ExcelCreatePivotTableXv2Designer)));
        builder.AddCustomAttributes(typeof(UiPath.Excel.Activities.Business.PivotTableFieldX), new DesignerAttribute(typeof(PivotTableFieldXDesigner)));
        builder.AddCustomAttributes(typeof(TextToColumnsX), new DesignerAttribute(typeof(TextToColumnsXDesigner)));
        builder.AddCustomAttributes(typeof(InsertSheetX), new DesignerAttribute(typeof(InsertSheetXDesigner)));
        builder.AddCustomAttributes(typeof(FilterX), new DesignerAttribute(typeof(FilterXDesigner)));
        builder.AddCustomAttributes(typeof(FilterPivotTableX), new DesignerAttribute(typeof(FilterPivotTableXDesigner)));
        builder.AddCustomAttributes(typeof(RenameSheetX), new DesignerAttribute(typeof(RenameSheetXDesigner)));
        builder.AddCustomAttributes(typeof(DeleteSheetX), new DesignerAttribute(typeof(DeleteSheetXDesigner)));
        builder.AddCustomAttributes(typeof(DuplicateSheetX), new DesignerAttribute(typeof(DuplicateSheetXDesigner)));
        builder.AddCustomAttributes(typeof(RemoveDuplicatesX), new DesignerAttribute(typeof(RemoveDuplicatesXDesigner)));
        // The generic AddDesigner calls name the activity type first and the designer second, the
        // same pairing that AddCustomAttributes expresses with typeof and a DesignerAttribute.
        // Both styles are mixed through the rest of this method.
        builder.AddDesigner<AutoFillX, AutoFillXDesigner>();
        builder.AddDesigner<AutoFitX, AutoFitXDesigner>();
        builder.AddDesigner<FillRangeX, FillRangeXDesigner>();
        builder.AddDesigner<InsertExcelChartX, InsertExcelChartDesignerX>();
        builder.AddCustomAttributes(typeof(DeleteColumnX), new DesignerAttribute(typeof(DeleteColumnXDesigner)));
        builder.AddCustomAttributes(typeof(InsertColumnX), new DesignerAttribute(typeof(InsertColumnXDesigner)));
        builder.AddCustomAttributes(typeof(DeleteRowsX), new DesignerAttribute(typeof(DeleteRowsXDesigner)));
        builder.AddCustomAttributes(typeof(SortX), new DesignerAttribute(typeof(SortXDesigner)));
        builder.AddCustomAttributes(typeof(SortColumnX), new DesignerAttribute(typeof(SortColumnXDesigner)));
        builder.AddCustomAttributes(typeof(FormatRangeX), new DesignerAttribute(typeof(FormatRangeXDesigner)));
        builder.AddCustomAttributes(typeof(ExecuteMacroX), new DesignerAttribute(typeof(ExecuteMacroXDesigner)));
        // ExecuteMacroArgumentX is bound to its own designer, apart from the one for ExecuteMacroX
        // on the line above. InvokeVBAArgumentX and InvokeVBAX below follow the same split.
        builder.AddCustomAttributes(typeof(ExecuteMacroArgumentX), new DesignerAttribute(typeof(ExecuteMacroArgumentDesignerX)));
        builder.AddCustomAttributes(typeof(SaveAsPdfX), new DesignerAttribute(typeof(SaveAsPdfXDesigner)));
        builder.AddCustomAttributes(typeof(GetCellColorX), new DesignerAttribute(typeof(GetCellColorXDesigner)));
        builder.AddCustomAttributes(typeof(InsertRowsX), new DesignerAttribute(typeof(InsertRowsXDesigner)));
        builder.AddCustomAttributes(typeof(InvokeVBAX), new DesignerAttribute(typeof(InvokeVBAXDesigner)));
        builder.AddCustomAttributes(typeof(InvokeVBAArgumentX), new DesignerAttribute(typeof(InvokeVBAArgumentDesignerX)));
        // From here on, apart from the CSV block at the end, every registration uses the generic
        // AddDesigner form.
        builder.AddDesigner<SaveExcelFileX, SaveExcelFileXDesigner>();
        builder.AddDesigner<SaveExcelFileAsX, SaveExcelFileAsXDesigner>();
        builder.AddDesigner<ChangePivotTableDataSourceX, ChangePivotTableDataSourceXDesigner>();
        builder.AddDesigner<ReadCellValueX, ReadCellValueXDesigner>();
        builder.AddDesigner<ReadCellFormulaX, ReadCellFormulaXDesigner>();
        builder.AddDesigner<ForEachSheetX, ForEachSheetXDesigner>();
        builder.AddDesigner<ClearRangeX, ClearRangeXDesigner>();
        builder.AddDesigner<FindFirstLastDataRowX, FindFirstLastDataRowXDesigner>();
        builder.AddDesigner<WriteRangeX, WriteRangeXDesigner>();
        builder.AddDesigner<CopyChartToClipboardX, CopyChartToClipboardDesignerX>();
        builder.AddDesigner<UpdateChartX, UpdateChartXDesigner>();
        builder.AddDesigner<RefreshDataConnectionsX, RefreshDataConnectionsXDesigner>();
        // The six chart modification types from the ChartModifications namespace are registered
        // the same way as activities, each with its own designer, from chart title through data
        // labels.
        builder.AddDesigner<ModifyChartTitleModification, ModifyChartTitleDesigner>();
        builder.AddDesigner<ChangeDataRangeModification, ChangeDataRangeDesigner>();
        builder.AddDesigner<UpdateAxisTitleModification, UpdateAxisTitleDesigner>();
        builder.AddDesigner<UpdateAxisBoundsModification, UpdateAxisBoundsDesigner>();
        builder.AddDesigner<ShowHideLegendModification, ShowHideLegendDesigner>();
        builder.AddDesigner<ShowHideDataLabelsModification, ShowHideDataLabelsDesigner>();

        // This block covers find and replace, range reading and selection, sheet protection, the
        // process scope and the sensitivity label activities, each with a designer of its own.
        builder.AddDesigner<FindReplaceValueX, FindReplaceValueXDesigner>();
        builder.AddDesigner<ReadRangeX, ReadRangeXDesigner>();
        builder.AddDesigner<SelectRangeX, SelectRangeXDesigner>();
        builder.AddDesigner<GetSelectedRangeX, GetSelectedRangeXDesigner>();
        builder.AddDesigner<ProtectSheetX, ProtectSheetXDesigner>();
        builder.AddDesigner<UnprotectSheetX, UnprotectSheetXDesigner>();
        builder.AddDesigner<ExcelProcessScopeX, ExcelProcessScopeXDesigner>();
        builder.AddDesigner<GetSensitivityLabelX, GetSensitivityLabelXDesigner>();
        builder.AddDesigner<AddSensitivityLabelX, AddSensitivityLabelXDesigner>();

        // Each CSV-related activity in this block, including ExportExcelToCsvX, gets its own
        // designer.
        builder.AddCustomAttributes(typeof(ReadCsvFile), new DesignerAttribute(typeof(ReadCsvFileDesigner)));
        builder.AddCustomAttributes(typeof(WriteCsvFile), new DesignerAttribute(typeof(WriteCsvFileDesigner)));
        builder.AddCustomAttributes(typeof(ExportExcelToCsvX), new DesignerAttribute(typeof(ExportExcelToCsvXDesigner)));
        // AppendCsvFileDesigner is qualified with the Design.CSV namespace. That picks this class
        // over any same-named designer in the other imported namespaces, such as
        // UiPath.CSV.Activities.Design.
        builder.AddCustomAttributes(typeof(AppendCsvFile), new DesignerAttribute(typeof(UiPath.Excel.Activities.Design.CSV.AppendCsvFileDesigner)));
        builder.AddCustomAttributes(typeof(AppendWriteCsvFile), new DesignerAttribute(typeof(AppendWriteCsvFileDesigner)));
    }

    private void HideFeatureFlags()
    {
        var test = FeatureFlagService.ShowAllFeatures;
    }

    /// <summary>
    /// Creates four CategoryAttribute instances. Three serve the Excel-prefixed activities and one
    /// serves the unprefixed workbook activities. Each path is built by joining resource strings
    /// with dots, and each instance is reused for every type in its group. The builder then goes to
    /// the two ActivityCategoryExtensions helpers together with Profile.
    /// </summary>
    private void SetCategories(AttributeTableBuilder builder)
    {
        // Excel
        CategoryAttribute excelCategory = new CategoryAttribute($"{Excel.Activities.Design.Properties.UiPath_Excel_Activities_Design.CategoryAppIntegration}.{Excel.Activities.Design.Properties.UiPath_Excel_Activities_Design.CategoryExcel}");
        // This group's path has two segments, CategoryAppIntegration then CategoryExcel. The table
        // and processing paths below start with the same two segments and add a third. For
        // example, the table path joins CategoryAppIntegration, CategoryExcel and CategoryTable
        // into three dot-separated parts.
        builder.AddCustomAttributes(typeof(ExcelApplicationScope), excelCategory);
        builder.AddCustomAttributes(typeof(ExcelAppendRange), excelCategory);
        builder.AddCustomAttributes(typeof(ExcelReadRange), excelCategory);
        builder.AddCustomAttributes(typeof(ExcelSelectRange), excelCategory);
        builder.AddCustomAttributes(typeof(ExcelReadRow), excelCategory);
        builder.AddCustomAttributes(typeof(ExcelReadColumn), excelCategory);
        builder.AddCustomAttributes(typeof(ExcelReadCell), excelCategory);
        builder.AddCustomAttributes(typeof(ExcelGetCellColor), excelCategory);
        builder.AddCustomAttributes(typeof(ExcelSetRangeColor), excelCategory);
        builder.AddCustomAttributes(typeof(ExcelReadCellFormula), excelCategory);
        builder.AddCustomAttributes(typeof(ExcelWriteRange), excelCategory);
        builder.AddCustomAttributes(typeof(ExcelWriteCell), excelCategory);
        builder.AddCustomAttributes(typeof(ExcelSelectRange), excelCategory);
        builder.AddCustomAttributes(typeof(ExcelCloseWorkbook), excelCategory);
        builder.AddCustomAttributes(typeof(ExcelSaveWorkbook), excelCategory);
        // ExcelDeleteRange, ExcelCopySheet, ExcelGetSelectedRange, ExcelGetWorkbookSheets and
        // ExcelGetWorkbookSheet get a category here, but AddDesigners binds no designer to any of
        // them.
        builder.AddCustomAttributes(typeof(ExcelDeleteRange), excelCategory);
        builder.AddCustomAttributes(typeof(ExcelCopySheet), excelCategory);
        builder.AddCustomAttributes(typeof(ExcelGetSelectedRange), excelCategory);
        builder.AddCustomAttributes(typeof(ExcelGetWorkbookSheets), excelCategory);
        builder.AddCustomAttributes(typeof(ExcelGetWorkbookSheet), excelCategory);


        // Excel Table
        CategoryAttribute excelTableCategory = new CategoryAttribute($"{Excel.Activities.Design.Properties.UiPath_Excel_Activities_Design.CategoryAppIntegration}.{Excel.Activities.Design.Properties.UiPath_Excel_Activities_Design.CategoryExcel}.{Excel.Activities.Design.Properties.UiPath_Excel_Activities_Design.CategoryTable}");
        // The table group sits one level below the base Excel path, under CategoryTable.
        // ExcelGetTableRange shares this category but uses a different designer from the other
        // column-based table activities.
        builder.AddCustomAttributes(typeof(ExcelSortTable), excelTableCategory);
        builder.AddCustomAttributes(typeof(ExcelFilterTable), excelTableCategory);
        builder.AddCustomAttributes(typeof(ExcelDeleteColumn), excelTableCategory);
        builder.AddCustomAttributes(typeof(ExcelInsertColumn), excelTableCategory);
        builder.AddCustomAttributes(typeof(ExcelGetTableRange), excelTableCategory);
        builder.AddCustomAttributes(typeof(ExcelCreateTable), excelTableCategory);
        builder.AddCustomAttributes(typeof(ExcelCreatePivotTable), excelTableCategory);
        builder.AddCustomAttributes(typeof(ExcelRefreshPivotTable), excelTableCategory);

        //Excel Processing
        CategoryAttribute excelProcessingCategory = new CategoryAttribute($"{Excel.Activities.Design.Properties.UiPath_Excel_Activities_Design.CategoryAppIntegration}.{Excel.Activities.Design.Properties.UiPath_Excel_Activities_Design.CategoryExcel}.{Excel.Activities.Design.Properties.UiPath_Excel_Activities_Design.CategoryProcessing}");
        // The processing group is another third-level path, under CategoryProcessing, next to the
        // table group.
        builder.AddCustomAttributes(typeof(ExcelAutoFillRange), excelProcessingCategory);
        // ExcelInsertDeleteRows, ExcelInsertDeleteColumns and ExcelCopyPasteRange get only a
        // category in this file. AddDesigners binds no designer to them.
        builder.AddCustomAttributes(typeof(ExcelInsertDeleteRows), excelProcessingCategory);
        builder.AddCustomAttributes(typeof(ExcelInsertDeleteColumns), excelProcessingCategory);
        builder.AddCustomAttributes(typeof(ExcelLookUpRange), excelProcessingCategory);
        builder.AddCustomAttributes(typeof(ExcelRemoveDuplicatesRange), excelProcessingCategory);
        builder.AddCustomAttributes(typeof(ExcelCopyPasteRange), excelProcessingCategory);
        // ExecuteMacro and InvokeVBA go under processing, not under the base Excel path used for
        // the other Excel-prefixed activities.
        builder.AddCustomAttributes(typeof(ExecuteMacro), excelProcessingCategory);
        builder.AddCustomAttributes(typeof(InvokeVBA), excelProcessingCategory);

        // Excel Workbook
        CategoryAttribute workbookCategory = new CategoryAttribute($"{Excel.Activities.Design.Properties.UiPath_Excel_Activities_Design.CategorySystem}.{Excel.Activities.Design.Properties.UiPath_Excel_Activities_Design.CategoryFile}.{Excel.Activities.Design.Properties.UiPath_Excel_Activities_Design.CategoryWorkbook}");
        // The workbook path starts from CategorySystem and CategoryFile instead of
        // CategoryAppIntegration. This puts these ten activities in a separate tree from every
        // Excel-prefixed one, even though their names mirror many of them.
        builder.AddCustomAttributes(typeof(AppendRange), workbookCategory);
        builder.AddCustomAttributes(typeof(ReadRange), workbookCategory);
        builder.AddCustomAttributes(typeof(ReadRow), workbookCategory);
        builder.AddCustomAttributes(typeof(ReadColumn), workbookCategory);
        builder.AddCustomAttributes(typeof(ReadCell), workbookCategory);
        builder.AddCustomAttributes(typeof(ReadCellFormula), workbookCategory);
        builder.AddCustomAttributes(typeof(GetTableRange), workbookCategory);
        builder.AddCustomAttributes(typeof(WriteRange), workbookCategory);
        builder.AddCustomAttributes(typeof(WriteCell), workbookCategory);
        builder.AddCustomAttributes(typeof(CreateTable), workbookCategory);

        // Both helpers get the same builder that the explicit calls above wrote to, so their
        // attributes join the same table. Profile is passed unchanged to each. SetModernCategories
        // runs first, then SetCsvCategories.
        ActivityCategoryExtensions.SetModernCategories(builder, Profile);
        ActivityCategoryExtensions.SetCsvCategories(builder, Profile);
    }
}
