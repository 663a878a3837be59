/*
 * When Studio reports the ScopedActivitiesV1 feature, this tells its ScopedActivitiesService which
 * activity types belong under two Excel containers. ExcelApplicationScope gets a base array of
 * activity types. ExcelApplicationCard gets a copy of that array extended with the Business
 * activity types. Nothing is stored on the instance; both lists are built and handed over inside
 * SetScopedActivities.
 */
using System;
using System.Collections.Generic;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Studio.Activities.Api;

namespace UiPath.Excel.Activities.Design.ApiRegistration
{
    internal class ScopedActivitiesServiceApiRegistration : ApiRegistrationBase
    {
        /// <summary>
        /// The null-conditional turns a null api into false, so registration is skipped rather than
        /// failing.
        /// </summary>
        public override bool CanPerformRegistration(IWorkflowDesignApi api)
        {
            return api?.HasFeature("ScopedActivitiesV1") == true;
        }

        protected override void PerformRegistration(IWorkflowDesignApi api)
        {
            SetScopedActivities(api);
        }

        /// <summary>
        /// Static and stateless: each call rebuilds both lists and passes them to the service
        /// again.
        /// </summary>
        private static void SetScopedActivities(IWorkflowDesignApi designApi)
        {
            // The first seven entries are unqualified, so they bind by C# namespace lookup outward
            // from UiPath.Excel.Activities.Design.ApiRegistration. A same-named type added to a
            // nearer namespace would change which type is registered. The remaining entries name
            // UiPath.Excel.Activities types explicitly through global::.
            var scopeActivities = new Type[]
                {
                    typeof(ExcelAppendRange),
                    typeof(ExcelGetSelectedRange),
                    typeof(ExcelGetWorkbookSheet),
                    typeof(ExcelGetWorkbookSheets),
                    typeof(ExcelSaveWorkbook),
                    typeof(ExecuteMacro),
                    typeof(InvokeVBA),
                    /* classic activities used in excel scope */
                    typeof(global::UiPath.Excel.Activities.ExcelAppendRange),
                    typeof(global::UiPath.Excel.Activities.ExcelAutoFillRange),
                    typeof(global::UiPath.Excel.Activities.ExcelCopyPasteRange),
                    typeof(global::UiPath.Excel.Activities.ExcelCopySheet),
                    typeof(global::UiPath.Excel.Activities.ExcelCreatePivotTable),
                    typeof(global::UiPath.Excel.Activities.ExcelCreateTable),
                    typeof(global::UiPath.Excel.Activities.ExcelDeleteColumn),
                    typeof(global::UiPath.Excel.Activities.ExcelDeleteRange),
                    typeof(global::UiPath.Excel.Activities.ExcelFilterTable),
                    typeof(global::UiPath.Excel.Activities.ExcelGetCellColor),
                    typeof(global::UiPath.Excel.Activities.ExcelGetTableRange),
                    typeof(global::UiPath.Excel.Activities.ExcelInsertColumn),
                    typeof(global::UiPath.Excel.Activities.ExcelInsertDeleteColumns),
                    typeof(global::UiPath.Excel.Activities.ExcelInsertDeleteRows),
                    typeof(global::UiPath.Excel.Activities.ExcelLookUpRange),
                    typeof(global::UiPath.Excel.Activities.ExcelReadCell),
                    typeof(global::UiPath.Excel.Activities.ExcelReadCellFormula),
                    typeof(global::UiPath.Excel.Activities.ExcelReadColumn),
                    typeof(global::UiPath.Excel.Activities.ExcelReadRange),
                    typeof(global::UiPath.Excel.Activities.ExcelReadRow),
                    typeof(global::UiPath.Excel.Activities.ExcelRefreshPivotTable),
                    typeof(global::UiPath.Excel.Activities.ExcelRemoveDuplicatesRange),
                    typeof(global::UiPath.Excel.Activities.ExcelSelectRange),
                    typeof(global::UiPath.Excel.Activities.ExcelSetRangeColor),
                    typeof(global::UiPath.Excel.Activities.ExcelSortTable),
                    typeof(global::UiPath.Excel.Activities.ExcelWriteCell),
                    typeof(global::UiPath.Excel.Activities.ExcelWriteRange)
                };

            // ExcelApplicationScope receives exactly the base array, with none of the Business
            // types.
            designApi.ScopedActivitiesService.SetScopedActivities(
                typeof(ExcelApplicationScope),
                scopeActivities
                );

            // new List<Type>(scopeActivities) copies the base entries into a separate collection,
            // and the initializer appends the Business types after them. ExcelApplicationCard
            // therefore accepts both sets, for example InvokeVBA from the array and InvokeVBAX
            // from this list. GetCellColorX is the one unqualified entry here and binds by
            // namespace lookup like the unqualified entries in the base array.
            designApi.ScopedActivitiesService.SetScopedActivities(
                typeof(UiPath.Excel.Activities.Business.ExcelApplicationCard),
                new List<Type>(scopeActivities)
                {
                    typeof(global::UiPath.Excel.Activities.Business.AppendRangeX),
                    typeof(global::UiPath.Excel.Activities.Business.AutoFillX),
                    typeof(global::UiPath.Excel.Activities.Business.AutoFitX),
                    typeof(global::UiPath.Excel.Activities.Business.ChangePivotTableDataSourceX),
                    typeof(global::UiPath.Excel.Activities.Business.ClearRangeX),
                    typeof(global::UiPath.Excel.Activities.Business.CopyPasteRangeX),
                    typeof(global::UiPath.Excel.Activities.Business.CreatePivotTableXv2),
                    typeof(global::UiPath.Excel.Activities.Business.DeleteColumnX),
                    typeof(global::UiPath.Excel.Activities.Business.DeleteRowsX),
                    typeof(global::UiPath.Excel.Activities.Business.DeleteSheetX),
                    typeof(global::UiPath.Excel.Activities.Business.DuplicateSheetX),
                    typeof(global::UiPath.Excel.Activities.Business.ExportExcelToCsvX),
                    typeof(global::UiPath.Excel.Activities.Business.FillRangeX),
                    typeof(global::UiPath.Excel.Activities.Business.FilterX),
                    typeof(global::UiPath.Excel.Activities.Business.FindFirstLastDataRowX),
                    typeof(global::UiPath.Excel.Activities.Business.FindReplaceValueX),
                    typeof(global::UiPath.Excel.Activities.Business.ExcelForEachRowX),
                    typeof(global::UiPath.Excel.Activities.Business.ForEachSheetX),
                    typeof(global::UiPath.Excel.Activities.Business.CreateTableX),
                    typeof(global::UiPath.Excel.Activities.Business.FormatRangeX),
                    typeof(global::UiPath.Excel.Activities.Business.CopyChartToClipboardX),
                    typeof(global::UiPath.Excel.Activities.Business.InsertColumnX),
                    typeof(global::UiPath.Excel.Activities.Business.InsertExcelChartX),
                    typeof(global::UiPath.Excel.Activities.Business.InsertRowsX),
                    typeof(global::UiPath.Excel.Activities.Business.InsertSheetX),
                    typeof(global::UiPath.Excel.Activities.Business.InvokeVBAX),
                    typeof(global::UiPath.Excel.Activities.Business.ReadCellFormulaX),
                    typeof(GetCellColorX),
                    typeof(global::UiPath.Excel.Activities.Business.ReadCellValueX),
                    typeof(global::UiPath.Excel.Activities.Business.RefreshDataConnectionsX),
                    typeof(global::UiPath.Excel.Activities.Business.RefreshPivotTableX),
                    typeof(global::UiPath.Excel.Activities.Business.RemoveDuplicatesX),
                    typeof(global::UiPath.Excel.Activities.Business.RenameSheetX),
                    typeof(global::UiPath.Excel.Activities.Business.ExecuteMacroX),
                    typeof(global::UiPath.Excel.Activities.Business.SaveExcelFileX),
                    typeof(global::UiPath.Excel.Activities.Business.SaveExcelFileAsX),
                    typeof(global::UiPath.Excel.Activities.Business.SaveAsPdfX),
                    typeof(global::UiPath.Excel.Activities.Business.SortX),
                    typeof(global::UiPath.Excel.Activities.Business.TextToColumnsX),
                    typeof(global::UiPath.Excel.Activities.Business.UpdateChartX),
                    typeof(global::UiPath.Excel.Activities.Business.VLookupX),
                    typeof(global::UiPath.Excel.Activities.Business.WriteCellX),
                    typeof(global::UiPath.Excel.Activities.Business.WriteRangeX),
                    typeof(global::UiPath.Excel.Activities.Business.GetSensitivityLabelX),
                    typeof(global::UiPath.Excel.Activities.Business.AddSensitivityLabelX)
                }
            );
        }
    }
}
