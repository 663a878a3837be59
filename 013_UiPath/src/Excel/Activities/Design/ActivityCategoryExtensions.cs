/*
 * Assigns designer categories to the Excel and CSV activity types, so that for a given profile
 * each type gets a dotted category path. SetModernCategories builds two Excel roots from resource
 * strings. One is the plain Excel id and the other is the app-integration category with the Excel
 * id appended. It hands both roots to five private helpers, and each helper appends its own
 * sub-category name to both roots and registers its group of types. SetCsvCategories builds its
 * own pair of CSV paths. Every registration calls AddCategoryForProfile with the profile first,
 * then the plain path, then the app-integration path.
 */
using System.Activities.Presentation.Metadata;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.CSV.Activities;
using System.Windows.Markup;
using UiPath.Shared.Activities.Design;
using Resources = UiPath.Excel.Activities.Design.Properties.UiPath_Excel_Activities_Design;

namespace UiPath.Excel.Activities.Design
{
    /// <summary>
    /// Only the two extension methods are reachable from outside; the five group helpers are
    /// private and are called only from SetModernCategories.
    /// </summary>
    internal static class ActivityCategoryExtensions
    {
        /// <summary>
        /// The profile string is passed unchanged to every registration; nothing here reads or
        /// checks it.
        /// </summary>
        internal static void SetModernCategories(this AttributeTableBuilder builder, string profile)
        {
            // App-integration root, shaped <CategoryAppIntegration>.<ExcelActivityCategoryId>;
            // each helper extends it with another dot and its sub-category name.
            var excelAppIntegrationCategory = Resources.CategoryAppIntegration
                + "." + Resources.ExcelActivityCategoryId;

            // The plain root is the Excel id alone, so at every depth the plain path is one
            // segment shorter than the matching app-integration path.
            var excelCategory = Resources.ExcelActivityCategoryId;

            // Each helper takes the plain root first and the app-integration root second. That
            // second argument is named developmentCategory in four helpers and
            // excelAppIntegrationCategory in SetRangeCategory, but it is always this same value.
            SetCellCategory(builder, excelCategory, excelAppIntegrationCategory, profile);
            SetChartCategory(builder, excelCategory, excelAppIntegrationCategory, profile);
            SetRangeCategory(builder, excelCategory, excelAppIntegrationCategory, profile);
            SetPivotTableCategory(builder, excelCategory, excelAppIntegrationCategory, profile);
            SetWorkbookCategory(builder, excelCategory, excelAppIntegrationCategory, profile);

            // These three types are registered at the two roots themselves, with no sub-category
            // appended, so they sit beside the five groups rather than inside one of them.
            builder.AddCategoryForProfile<ExcelApplicationCard>(profile, excelCategory, excelAppIntegrationCategory);
            builder.AddCategoryForProfile<ExcelProcessScopeX>(profile, excelCategory, excelAppIntegrationCategory);
            builder.AddCategoryForProfile<SequenceX>(profile, excelCategory, excelAppIntegrationCategory);
        }

        /// <summary>
        /// Unlike the Excel entry point, this method calls no helpers and registers the four CSV
        /// types directly on one fixed pair of paths.
        /// </summary>
        internal static void SetCsvCategories(this AttributeTableBuilder builder, string profile)
        {
            // App-integration path for CSV, shaped <CategoryAppIntegration>.<CategoryCSV>; it
            // shares its first segment with the Excel app-integration root.
            var csvAppIntegrationCategory = Resources.CategoryAppIntegration
                + "." + Resources.CategoryCSV;

            // The plain CSV path hangs under the file and folder category rather than under the
            // Excel root, and it uses CsvSubCategory, which is a different resource from the
            // CategoryCSV used above.
            var csvCategory = Resources.FileFolderCategory
                + "." + Resources.CsvSubCategory;

            builder.AddCategoryForProfile<AppendCsvFile>(profile, csvCategory, csvAppIntegrationCategory);
            builder.AddCategoryForProfile<ReadCsvFile>(profile, csvCategory, csvAppIntegrationCategory);
            builder.AddCategoryForProfile<AppendWriteCsvFile>(profile, csvCategory, csvAppIntegrationCategory);
            builder.AddCategoryForProfile<WriteCsvFile>(profile, csvCategory, csvAppIntegrationCategory);
        }

        /// <summary>
        /// Range group: 27 types, each given &lt;plain root&gt;.&lt;ExcelRangeSubCategory&gt; and
        /// &lt;app-integration root&gt;.&lt;ExcelRangeSubCategory&gt;.
        /// </summary>
        private static void SetRangeCategory(AttributeTableBuilder builder, string excelCategory, string excelAppIntegrationCategory, string profile)
        {
            var excelRangeCategory = excelCategory + "." + Resources.ExcelRangeSubCategory;

            var excelAppIntegrationRangeCategory = excelAppIntegrationCategory
                + "." + Resources.ExcelRangeSubCategory;

            builder.AddCategoryForProfile<AppendRangeX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<AutoFitX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<ClearRangeX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<CopyPasteRangeX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<DeleteColumnX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<DeleteRowsX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<ExportExcelToCsvX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<FillRangeX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<FilterX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<FindFirstLastDataRowX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<FindReplaceValueX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            // ExcelForEachRow and ExcelForEachRowX are both registered, with identical paths.
            builder.AddCategoryForProfile<ExcelForEachRow>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<ExcelForEachRowX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<CreateTableX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<FormatRangeX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<InsertColumnX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<InsertRowsX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<SortX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<TextToColumnsX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<VLookupX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<LookupX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<MatchFunctionX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<WriteRangeX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<RemoveDuplicatesX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<ReadRangeX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);

            // Unlike the rest of the group, these two types are written with the Windows.Business
            // namespace prefix, yet they receive the same range paths.
            builder.AddCategoryForProfile<Windows.Business.SelectRangeX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
            builder.AddCategoryForProfile<Windows.Business.GetSelectedRangeX>(profile, excelRangeCategory, excelAppIntegrationRangeCategory);
        }

        /// <summary>
        /// Workbook group: 15 sheet- and file-level types under
        /// &lt;root&gt;.&lt;ExcelWorkbookSubCategory&gt;, with the app-integration root arriving as
        /// developmentCategory.
        /// </summary>
        private static void SetWorkbookCategory(AttributeTableBuilder builder, string excelCategory, string developmentCategory, string profile)
        {
            var workbookCategory = excelCategory + "." + Resources.ExcelWorkbookSubCategory;

            var developmentWorkbookCategory = developmentCategory
                + "." + Resources.ExcelWorkbookSubCategory;

            builder.AddCategoryForProfile<DeleteSheetX>(profile, workbookCategory, developmentWorkbookCategory);
            builder.AddCategoryForProfile<DuplicateSheetX>(profile, workbookCategory, developmentWorkbookCategory);
            builder.AddCategoryForProfile<ProtectSheetX>(profile, workbookCategory, developmentWorkbookCategory);
            builder.AddCategoryForProfile<UnprotectSheetX>(profile, workbookCategory, developmentWorkbookCategory);
            builder.AddCategoryForProfile<InsertSheetX>(profile, workbookCategory, developmentWorkbookCategory);
            builder.AddCategoryForProfile<ForEachSheetX>(profile, workbookCategory, developmentWorkbookCategory);
            builder.AddCategoryForProfile<RefreshDataConnectionsX>(profile, workbookCategory, developmentWorkbookCategory);
            builder.AddCategoryForProfile<RenameSheetX>(profile, workbookCategory, developmentWorkbookCategory);
            builder.AddCategoryForProfile<ExecuteMacroX>(profile, workbookCategory, developmentWorkbookCategory);
            builder.AddCategoryForProfile<SaveExcelFileX>(profile, workbookCategory, developmentWorkbookCategory);
            builder.AddCategoryForProfile<SaveExcelFileAsX>(profile, workbookCategory, developmentWorkbookCategory);
            builder.AddCategoryForProfile<SaveAsPdfX>(profile, workbookCategory, developmentWorkbookCategory);
            builder.AddCategoryForProfile<InvokeVBAX>(profile, workbookCategory, developmentWorkbookCategory);
            builder.AddCategoryForProfile<AddSensitivityLabelX>(profile, workbookCategory, developmentWorkbookCategory);
            builder.AddCategoryForProfile<GetSensitivityLabelX>(profile, workbookCategory, developmentWorkbookCategory);
        }

        /// <summary>
        /// Pivot table group: five types under &lt;root&gt;.&lt;ExcelPivotTableSubCategory&gt; on
        /// both roots.
        /// </summary>
        private static void SetPivotTableCategory(AttributeTableBuilder builder, string excelCategory, string developmentCategory, string profile)
        {
            var pivotTablesCategory = excelCategory + "." + Resources.ExcelPivotTableSubCategory;

            var developmentPivotTablesCategory = developmentCategory
                + "." + Resources.ExcelPivotTableSubCategory;

            builder.AddCategoryForProfile<RefreshPivotTableX>(profile, pivotTablesCategory, developmentPivotTablesCategory);
            builder.AddCategoryForProfile<FilterPivotTableX>(profile, pivotTablesCategory, developmentPivotTablesCategory);
            // CreatePivotTableXv2 and CreatePivotTableX both receive the same pair of paths.
            builder.AddCategoryForProfile<CreatePivotTableXv2>(profile, pivotTablesCategory, developmentPivotTablesCategory);
            builder.AddCategoryForProfile<CreatePivotTableX>(profile, pivotTablesCategory, developmentPivotTablesCategory);
            builder.AddCategoryForProfile<ChangePivotTableDataSourceX>(profile, pivotTablesCategory, developmentPivotTablesCategory);
        }

        /// <summary>
        /// Chart group: three types under &lt;root&gt;.&lt;ExcelChartSubCategory&gt;. The pattern
        /// is the same as in the other helpers, but each path is built on a single line.
        /// </summary>
        private static void SetChartCategory(AttributeTableBuilder builder, string excelCategory, string developmentCategory, string profile)
        {
            var chartCategory = excelCategory + "." + Resources.ExcelChartSubCategory;
            var developmentChartCategory = developmentCategory + "." + Resources.ExcelChartSubCategory;

            builder.AddCategoryForProfile<InsertExcelChartX>(profile, chartCategory, developmentChartCategory);
            builder.AddCategoryForProfile<UpdateChartX>(profile, chartCategory, developmentChartCategory);
            builder.AddCategoryForProfile<CopyChartToClipboardX>(profile, chartCategory, developmentChartCategory);
        }

        /// <summary>
        /// Cell group: five types under &lt;root&gt;.&lt;ExcelCellSubCategory&gt;.
        /// SetModernCategories calls this helper first, and here the plain root parameter is named
        /// rootCategory instead of excelCategory.
        /// </summary>
        private static void SetCellCategory(AttributeTableBuilder builder, string rootCategory, string developmentCategory, string profile)
        {
            var cellCategory = rootCategory + "." + Resources.ExcelCellSubCategory;

            var developmentCellCategory = developmentCategory
                + "." + Resources.ExcelCellSubCategory;

            builder.AddCategoryForProfile<AutoFillX>(profile, cellCategory, developmentCellCategory);
            builder.AddCategoryForProfile<ReadCellFormulaX>(profile, cellCategory, developmentCellCategory);
            builder.AddCategoryForProfile<GetCellColorX>(profile, cellCategory, developmentCellCategory);
            builder.AddCategoryForProfile<ReadCellValueX>(profile, cellCategory, developmentCellCategory);
            builder.AddCategoryForProfile<WriteCellX>(profile, cellCategory, developmentCellCategory);
        }


    }
}
