/*
 * Attaches a display name to each of a long list of Excel, workbook and CSV activity types, and to
 * some helper types used inside them, by recording attributes on an AttributeTableBuilder. Each
 * name comes from a property of a resource class rather than being written inline. AddDisplayNames
 * only adds entries to the builder it receives. Nothing reaches the workflow designer until a
 * table is created from that builder and registered with the metadata store, so this method has to
 * run before that table is built. Several resource keys are shared by more than one type, so those
 * types show the same name and change together.
 */
using System.Activities.Presentation.Metadata;
using System.ComponentModel;
using System.Data.Common;
using UiPath.CSV.Activities;
using UiPath.Excel.Activities;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Business.ChartModifications;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities.Design;
using UiPath.Excel.Activities.Windows.Business;

namespace UiPath.Excel.Activities.Design
{
    public partial class DesignerMetadata : DesignerMetadataBase, IRegisterMetadata
    {
        /// <summary>
        /// Uses nothing but the builder argument and static resource properties, so it depends on
        /// no instance state of the designer metadata class. Each resource property is read once
        /// here, when its attribute is constructed, so the text stored is whatever that property
        /// returns at registration time.
        /// </summary>
        private static void AddDisplayNames(AttributeTableBuilder builder)
        {
            // The CSV types are written as UiPath.CSV.Activities.X, which the compiler resolves through
            // the enclosing UiPath namespace to UiPath.CSV.Activities.
            builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.AppendCsvFile), new DisplayNameAttribute(UiPath_Excel_Activities_Design.AppendToCSV));
            builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.ReadCsvFile), new DisplayNameAttribute(UiPath_Excel_Activities_Design.ReadCSV));
            builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.WriteCsvFile), new DisplayNameAttribute(UiPath_Excel_Activities_Design.WriteCSV));
            // Unlike the three CSV entries above it, this one reads its text from the
            // UiPath_Excel_Activities resource class, not UiPath_Excel_Activities_Design. Editing
            // the design resources will not change this name.
            builder.AddCustomAttributes(typeof(UiPath.CSV.Activities.AppendWriteCsvFile), new DisplayNameAttribute(UiPath_Excel_Activities.AppendWriteCsvFileDisplayName));

            //Excel Activities
            builder.AddCustomAttributes(typeof(ExportExcelToCsvX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.ExportToCsvX));

            //Workbook Activities
            builder.AddCustomAttributes(typeof(AppendRange), new DisplayNameAttribute(UiPath_Excel_Activities_Design.AppendRangeWorkbook));
            // The CreatePivotTable key is shared by four types: this one, ExcelCreatePivotTable,
            // CreatePivotTableXv2 and CreatePivotTableX. Changing that resource renames all four
            // at once.
            builder.AddCustomAttributes(typeof(CreatePivotTable), new DisplayNameAttribute(UiPath_Excel_Activities_Design.CreatePivotTable));
            // CreateTable is also used by ExcelCreateTable further down, while CreateTableX has a
            // key of its own.
            builder.AddCustomAttributes(typeof(CreateTable), new DisplayNameAttribute(UiPath_Excel_Activities_Design.CreateTable));
            builder.AddCustomAttributes(typeof(GetTableRange), new DisplayNameAttribute(UiPath_Excel_Activities_Design.GetTableRangeWorkbook));
            builder.AddCustomAttributes(typeof(ReadCell), new DisplayNameAttribute(UiPath_Excel_Activities_Design.ReadCellWorkbook));
            builder.AddCustomAttributes(typeof(ReadCellFormula), new DisplayNameAttribute(UiPath_Excel_Activities_Design.ReadCellFormulaWorkbook));
            builder.AddCustomAttributes(typeof(ReadColumn), new DisplayNameAttribute(UiPath_Excel_Activities_Design.ReadColumnWorkbook));
            builder.AddCustomAttributes(typeof(ReadRange), new DisplayNameAttribute(UiPath_Excel_Activities_Design.ReadRangeWorkbook));
            builder.AddCustomAttributes(typeof(ReadRow), new DisplayNameAttribute(UiPath_Excel_Activities_Design.ReadRowWorkbook));
            builder.AddCustomAttributes(typeof(WriteCell), new DisplayNameAttribute(UiPath_Excel_Activities_Design.WriteCellWorkbook));
            builder.AddCustomAttributes(typeof(WriteRange), new DisplayNameAttribute(UiPath_Excel_Activities_Design.WriteRangeWorkbook));

            // The following types take keys without the Workbook suffix, and several of those keys
            // are reused by X types later on. Search for a key before editing its text.
            builder.AddCustomAttributes(typeof(ExcelApplicationScope), new DisplayNameAttribute(UiPath_Excel_Activities_Design.ApplicationScope));
            builder.AddCustomAttributes(typeof(ExecuteMacro), new DisplayNameAttribute(UiPath_Excel_Activities_Design.ExecuteMacro));
            builder.AddCustomAttributes(typeof(InvokeVBA), new DisplayNameAttribute(UiPath_Excel_Activities_Design.InvokeVBA));
            builder.AddCustomAttributes(typeof(ExcelAppendRange), new DisplayNameAttribute(UiPath_Excel_Activities_Design.AppendRange));
            builder.AddCustomAttributes(typeof(ExcelReadCell), new DisplayNameAttribute(UiPath_Excel_Activities_Design.ReadCell));
            builder.AddCustomAttributes(typeof(ExcelGetCellColor), new DisplayNameAttribute(UiPath_Excel_Activities_Design.GetCellColor));
            builder.AddCustomAttributes(typeof(ExcelSetRangeColor), new DisplayNameAttribute(UiPath_Excel_Activities_Design.SetRangeColor));
            builder.AddCustomAttributes(typeof(ExcelReadCellFormula), new DisplayNameAttribute(UiPath_Excel_Activities_Design.ReadCellFormula));
            builder.AddCustomAttributes(typeof(ExcelReadColumn), new DisplayNameAttribute(UiPath_Excel_Activities_Design.ReadColumn));
            builder.AddCustomAttributes(typeof(ExcelReadRow), new DisplayNameAttribute(UiPath_Excel_Activities_Design.ReadRow));
            builder.AddCustomAttributes(typeof(ExcelReadRange), new DisplayNameAttribute(UiPath_Excel_Activities_Design.ReadRange));
            // ExcelSelectRange is registered against the SelectRange key here and again a few
            // lines below.
            builder.AddCustomAttributes(typeof(ExcelSelectRange), new DisplayNameAttribute(UiPath_Excel_Activities_Design.SelectRange));
            builder.AddCustomAttributes(typeof(ExcelGetTableRange), new DisplayNameAttribute(UiPath_Excel_Activities_Design.GetTableRange));
            builder.AddCustomAttributes(typeof(ExcelWriteCell), new DisplayNameAttribute(UiPath_Excel_Activities_Design.WriteCell));
            builder.AddCustomAttributes(typeof(ExcelWriteRange), new DisplayNameAttribute(UiPath_Excel_Activities_Design.WriteRange));
            builder.AddCustomAttributes(typeof(ExcelSelectRange), new DisplayNameAttribute(UiPath_Excel_Activities_Design.SelectRange));
            builder.AddCustomAttributes(typeof(ExcelSortTable), new DisplayNameAttribute(UiPath_Excel_Activities_Design.SortTable));
            builder.AddCustomAttributes(typeof(ExcelFilterTable), new DisplayNameAttribute(UiPath_Excel_Activities_Design.FilterTable));
            builder.AddCustomAttributes(typeof(ExcelDeleteColumn), new DisplayNameAttribute(UiPath_Excel_Activities_Design.DeleteColumn));
            builder.AddCustomAttributes(typeof(ExcelInsertColumn), new DisplayNameAttribute(UiPath_Excel_Activities_Design.InsertColumn));
            builder.AddCustomAttributes(typeof(ExcelCloseWorkbook), new DisplayNameAttribute(UiPath_Excel_Activities_Design.CloseWorkbook));
            builder.AddCustomAttributes(typeof(ExcelSaveWorkbook), new DisplayNameAttribute(UiPath_Excel_Activities_Design.SaveWorkbook));
            builder.AddCustomAttributes(typeof(ExcelDeleteRange), new DisplayNameAttribute(UiPath_Excel_Activities_Design.DeleteRange));
            builder.AddCustomAttributes(typeof(ExcelCopySheet), new DisplayNameAttribute(UiPath_Excel_Activities_Design.CopySheet));
            builder.AddCustomAttributes(typeof(ExcelCreateTable), new DisplayNameAttribute(UiPath_Excel_Activities_Design.CreateTable));
            builder.AddCustomAttributes(typeof(ExcelCreatePivotTable), new DisplayNameAttribute(UiPath_Excel_Activities_Design.CreatePivotTable));
            builder.AddCustomAttributes(typeof(ExcelGetSelectedRange), new DisplayNameAttribute(UiPath_Excel_Activities_Design.GetSelectedRange));
            builder.AddCustomAttributes(typeof(ExcelGetWorkbookSheets), new DisplayNameAttribute(UiPath_Excel_Activities_Design.GetWorkbookSheets));
            builder.AddCustomAttributes(typeof(ExcelGetWorkbookSheet), new DisplayNameAttribute(UiPath_Excel_Activities_Design.GetWorkbookSheet));
            // RefreshPivotTable is reused for RefreshPivotTableX, so both appear under one name.
            builder.AddCustomAttributes(typeof(ExcelRefreshPivotTable), new DisplayNameAttribute(UiPath_Excel_Activities_Design.RefreshPivotTable));
            builder.AddCustomAttributes(typeof(ExcelAutoFillRange), new DisplayNameAttribute(UiPath_Excel_Activities_Design.AutoFillRange));
            // The key names use Remove where the type names say Delete. Searching the resources by
            // type name will not find these two.
            builder.AddCustomAttributes(typeof(ExcelInsertDeleteRows), new DisplayNameAttribute(UiPath_Excel_Activities_Design.InsertRemoveRows));
            builder.AddCustomAttributes(typeof(ExcelInsertDeleteColumns), new DisplayNameAttribute(UiPath_Excel_Activities_Design.InsertRemoveColumns));
            // LookupRange also labels LookupX, and CopyPasteRange two lines below also labels
            // CopyPasteRangeX.
            builder.AddCustomAttributes(typeof(ExcelLookUpRange), new DisplayNameAttribute(UiPath_Excel_Activities_Design.LookupRange));
            builder.AddCustomAttributes(typeof(ExcelRemoveDuplicatesRange), new DisplayNameAttribute(UiPath_Excel_Activities_Design.RemoveDuplicatesRange));
            builder.AddCustomAttributes(typeof(ExcelCopyPasteRange), new DisplayNameAttribute(UiPath_Excel_Activities_Design.CopyPasteRange));
            // The key ExcelApplication_Title does not follow the type name ExcelApplicationCard.
            // Look the key up from here rather than guessing it from the type.
            builder.AddCustomAttributes(typeof(ExcelApplicationCard), new DisplayNameAttribute(UiPath_Excel_Activities_Design.ExcelApplication_Title));

            // Both for-each-row types read the same ExcelForEachRow key, so in the designer they
            // are told apart only by where they appear, not by name.
            builder.AddCustomAttributes(typeof(ExcelForEachRow), new DisplayNameAttribute(UiPath_Excel_Activities_Design.ExcelForEachRow));
            builder.AddCustomAttributes(typeof(ExcelForEachRowX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.ExcelForEachRow));

            // From here on the X types are listed. Most have their own keys, but
            // RefreshPivotTable, CopyPasteRange, AppendRange, WriteCell, LookupRange and
            // CreatePivotTable are shared with the older types above.
            builder.AddCustomAttributes(typeof(CreateTableX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.CreateTableX_DisplayName));
            builder.AddCustomAttributes(typeof(RefreshPivotTableX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.RefreshPivotTable));
            builder.AddCustomAttributes(typeof(CopyPasteRangeX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.CopyPasteRange));
            builder.AddCustomAttributes(typeof(AppendRangeX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.AppendRange));
            builder.AddCustomAttributes(typeof(WriteCellX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.WriteCell));
            builder.AddCustomAttributes(typeof(VLookupX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.VLookup));
            builder.AddCustomAttributes(typeof(LookupX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.LookupRange));
            builder.AddCustomAttributes(typeof(MatchFunctionX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.MatchFunctionX));
            builder.AddCustomAttributes(typeof(CreatePivotTableXv2), new DisplayNameAttribute(UiPath_Excel_Activities_Design.CreatePivotTable));
            builder.AddCustomAttributes(typeof(CreatePivotTableX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.CreatePivotTable));
            // PivotTableFieldX gets its name the same way as the activities, under
            // PivotTableFieldConfiguratorXName, a key that does not follow its type name.
            builder.AddCustomAttributes(typeof(PivotTableFieldX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.PivotTableFieldConfiguratorXName));
            builder.AddCustomAttributes(typeof(TextToColumnsX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.TextToColumns));
            builder.AddCustomAttributes(typeof(InsertSheetX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.InsertSheet));
            builder.AddCustomAttributes(typeof(FilterX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.Filter));
            builder.AddCustomAttributes(typeof(FilterPivotTableX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.FilterPivotTable));
            builder.AddCustomAttributes(typeof(RenameSheetX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.RenameSheetX));
            builder.AddCustomAttributes(typeof(DeleteSheetX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.DeleteSheetX));
            builder.AddCustomAttributes(typeof(DuplicateSheetX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.DuplicateSheetX));
            builder.AddCustomAttributes(typeof(RemoveDuplicatesX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.RemoveDuplicatesX));
            // Here the generic AddDisplayName helper first appears, taking the type as its type
            // argument and the resource string as its only argument. The two calling styles are
            // mixed through the rest of the method.
            builder.AddDisplayName<AutoFillX>(UiPath_Excel_Activities_Design.AutoFillX_DisplayName);
            builder.AddDisplayName<AutoFitX>(UiPath_Excel_Activities_Design.AutoFitX_DisplayName);
            builder.AddDisplayName<InsertExcelChartX>(UiPath_Excel_Activities_Design.InsertExcelChartX_DisplayName);
            builder.AddDisplayName<FillRangeX>(UiPath_Excel_Activities_Design.FillRangeX_DisplayName);
            builder.AddDisplayName<ReadCellValueX>(UiPath_Excel_Activities_Design.ReadCellValueX_DisplayName);
            builder.AddDisplayName<ReadCellFormulaX>(UiPath_Excel_Activities_Design.ReadCellFormulaX_DisplayName);
            // Most keys from here name the type directly, such as DeleteColumnX or SortX. The
            // exceptions below use Title or Configuration forms instead.
            builder.AddCustomAttributes(typeof(FindFirstLastDataRowX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.FindFirstLastDataRowX));
            builder.AddCustomAttributes(typeof(DeleteColumnX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.DeleteColumnX));
            builder.AddCustomAttributes(typeof(InsertColumnX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.InsertColumnX));
            builder.AddCustomAttributes(typeof(DeleteRowsX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.DeleteRowsX));
            builder.AddCustomAttributes(typeof(SortX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.SortX));
            // SortColumnX uses ExcelSortColumnConfigurationName rather than a key built from its
            // own type name.
            builder.AddCustomAttributes(typeof(SortColumnX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.ExcelSortColumnConfigurationName));
            builder.AddCustomAttributes(typeof(FormatRangeX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.FormatRangeX));
            // ExecuteMacroX and its argument type read ExecuteMacro_Title and
            // ExecuteMacro_Argument_Title. These are separate from the plain ExecuteMacro key used
            // by the older ExecuteMacro type.
            builder.AddCustomAttributes(typeof(ExecuteMacroX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.ExecuteMacro_Title));
            builder.AddCustomAttributes(typeof(ExecuteMacroArgumentX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.ExecuteMacro_Argument_Title));
            builder.AddCustomAttributes(typeof(InsertRowsX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.InsertRowsX));
            // The key is spelled SaveAspdfX_Title, with different casing from the type name
            // SaveAsPdfX. Resource property lookups are case sensitive, so use this exact
            // spelling.
            builder.AddCustomAttributes(typeof(SaveAsPdfX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.SaveAspdfX_Title));
            builder.AddCustomAttributes(typeof(GetCellColorX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.GetCellColorX_Title));
            // InvokeVBAX and InvokeVBAArgumentX follow the same Title pattern as the macro pair
            // above. They are separate from the InvokeVBA key used by the older InvokeVBA type.
            builder.AddCustomAttributes(typeof(InvokeVBAX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.InvokeVBAX_Title));
            builder.AddCustomAttributes(typeof(InvokeVBAArgumentX), new DisplayNameAttribute(UiPath_Excel_Activities_Design.InvokeVBAArgumentX_Title));
            // The save types, and most up to UpdateChartX, use keys identical to their type names.
            // The exceptions are CopyChartToClipboardX and RefreshDataConnectionsX, whose keys
            // drop the X suffix.
            builder.AddDisplayName<SaveExcelFileX>(UiPath_Excel_Activities_Design.SaveExcelFileX);
            builder.AddDisplayName<SaveExcelFileAsX>(UiPath_Excel_Activities_Design.SaveExcelFileAsX);
            builder.AddDisplayName<ChangePivotTableDataSourceX>(UiPath_Excel_Activities_Design.ChangePivotTableDataSourceX);
            builder.AddDisplayName<ForEachSheetX>(UiPath_Excel_Activities_Design.ForEachSheetX);
            builder.AddDisplayName<ClearRangeX>(UiPath_Excel_Activities_Design.ClearRangeX);
            builder.AddDisplayName<WriteRangeX>(UiPath_Excel_Activities_Design.WriteRangeX);
            builder.AddDisplayName<CopyChartToClipboardX>(UiPath_Excel_Activities_Design.CopyChartToClipboard);
            builder.AddDisplayName<UpdateChartX>(UiPath_Excel_Activities_Design.UpdateChartX);
            builder.AddDisplayName<RefreshDataConnectionsX>(UiPath_Excel_Activities_Design.RefreshDataConnections);
            // The chart modification types get display names through the same helper. Those up to
            // UpdateAxisBoundsModification reuse their type names as keys.
            builder.AddDisplayName<ModifyChartTitleModification>(UiPath_Excel_Activities_Design.ModifyChartTitleModification);
            builder.AddDisplayName<ChangeDataRangeModification>(UiPath_Excel_Activities_Design.ChangeDataRangeModification);
            builder.AddDisplayName<UpdateAxisTitleModification>(UiPath_Excel_Activities_Design.UpdateAxisTitleModification);
            builder.AddDisplayName<UpdateAxisBoundsModification>(UiPath_Excel_Activities_Design.UpdateAxisBoundsModification);
            // These two modification types use keys of the form Activity_..._Name. The key cannot
            // be derived from the type name by appending a suffix.
            builder.AddDisplayName<ShowHideLegendModification>(UiPath_Excel_Activities_Design.Activity_ShowHideLegendModification_Name);
            builder.AddDisplayName<ShowHideDataLabelsModification>(UiPath_Excel_Activities_Design.Activity_ShowHideDataLabelsModification_Name);

            // FindReplaceValueX uses its type name as its key, while the three after it use the
            // _DisplayName suffix.
            builder.AddDisplayName<FindReplaceValueX>(UiPath_Excel_Activities_Design.FindReplaceValueX);
            builder.AddDisplayName<ReadRangeX>(UiPath_Excel_Activities_Design.ReadRangeX_DisplayName);
            builder.AddDisplayName<SelectRangeX>(UiPath_Excel_Activities_Design.SelectRangeX_DisplayName);
            builder.AddDisplayName<GetSelectedRangeX>(UiPath_Excel_Activities_Design.GetSelectedRangeX_DisplayName);
            // ProtectSheetX uses its plain type name as its key, but UnprotectSheetX uses the
            // Activity_..._Name form. The two sheet protection names live under differently shaped
            // keys.
            builder.AddDisplayName<ProtectSheetX>(UiPath_Excel_Activities_Design.ProtectSheetX);
            builder.AddDisplayName<UnprotectSheetX>(UiPath_Excel_Activities_Design.Activity_UnprotectSheetX_Name);
            // ExcelProcessScopeX reads Activity_ExcelProcessScopeX_DisplayName.
            builder.AddDisplayName<ExcelProcessScopeX>(UiPath_Excel_Activities_Design.Activity_ExcelProcessScopeX_DisplayName);
            // SequenceX is labelled from Activity_SingleExcelProcessScope_DisplayName. That key
            // shares nothing with the type name, so it is found only from this line.
            builder.AddDisplayName<SequenceX>(UiPath_Excel_Activities_Design.Activity_SingleExcelProcessScope_DisplayName);

            // Both sensitivity label types follow the Activity_..._DisplayName pattern. They are
            // the last entries added to the builder before the method returns.
            builder.AddDisplayName<GetSensitivityLabelX>(UiPath_Excel_Activities_Design.Activity_GetSensitivityLabelX_DisplayName);
            builder.AddDisplayName<AddSensitivityLabelX>(UiPath_Excel_Activities_Design.Activity_AddSensitivityLabelX_DisplayName);
        }
    }
}
