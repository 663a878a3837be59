/*
 * Adds a sensitivity label to a workbook. The label arrives either as a label object or as a bare
 * label id string, with an optional justification. ExecuteAsync resolves the label from the
 * arguments first. It then performs the add on a background task and returns an empty completion
 * callback. GetSensitivityLabel always builds a fresh label object, and a non-empty Justification
 * argument replaces any justification carried by the input label object.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared.Activities;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class AddSensitivityLabelX : ExcelBusinessActivity
    {
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.Activitity_AddSensitivityLabelX_WorkbookDisplayName))]
        [MetadataInfo(Key="IsAutoFillTarget")]
        [RequiredArgument]
        public InArgument<IWorkbookQuickHandle> Workbook { get; set; }
        
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.Activitity_AddSensitivityLabelX_SensitivityLabelDisplayName))]
        [LocalizedDescription(nameof(Resources.Activitity_AddSensitivityLabelX_SensitivityLabelDescription))]
        [RequiredArgument]
        public InArgument<object> SensitivityLabel { get; set; }

        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.Activitity_AddSensitivityLabelX_JustificationDisplayName))]
        [LocalizedDescription(nameof(Resources.Activitity_AddSensitivityLabelX_JustificationDescription))]
        public InArgument<string> Justification { get; set; }
        
        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var file = Workbook.Get(context);
            // Both argument values are read here through the context, before Task.Run, so the
            // background task works only with plain values.
            var sensitivityLabel = GetSensitivityLabel(context);

            await Task.Run(() =>
            {
                AddOrUpdateSensitivityLabelInternal(file, sensitivityLabel);
            }, cancellationToken);

            return _ => { };
        }

        /// <summary>
        /// Unwraps the handle to the concrete Workbook type, which the cast requires, and requests
        /// an Add operation with the given label.
        /// </summary>
        internal static void AddOrUpdateSensitivityLabelInternal(IWorkbookQuickHandle workbook, IExcelLabelObject labelObject)
        {
            var wb = (Workbook)workbook.AsInternal().GetWorkbook();
            WorkbookApplication.UpdateSensitivityLabel(wb, ExcelLabelOperation.Add, labelObject, true);
        }

        /// <summary>
        /// Returns null when the SensitivityLabel value is neither a label object nor a string, for
        /// example a number or null. In that case the Justification argument is never read.
        /// </summary>
        internal IExcelLabelObject GetSensitivityLabel(AsyncCodeActivityContext context)
        {
            IExcelLabelObject label = null;
            var inArgSensitivityLabel = SensitivityLabel.Get(context);
            if (inArgSensitivityLabel is IExcelLabelObject inArgLabelObject)
            {
                // Copies only LabelId and Justification into a new object, so replacing the
                // justification below never changes the caller's label object.
                label = new ExcelLabelObject()
                {
                    LabelId = inArgLabelObject.LabelId,
                    Justification = inArgLabelObject.Justification
                };
            }
            else if (inArgSensitivityLabel is string inArgLabelId)
            {
                // A plain string is taken as the label id and starts with no justification.
                label = new ExcelLabelObject()
                {
                    LabelId = inArgLabelId
                }; ;
            }
            if (label != null)
            {
                // there is a potential label object, now check whether the justification is filled
                var inArgLabelJustification = Justification.Get(context);
                // A null or empty Justification keeps whatever the label object carried. A value
                // such as "audit" overwrites it.
                if (inArgLabelJustification != null && !string.IsNullOrEmpty(inArgLabelJustification))
                { 
                    label.Justification = inArgLabelJustification;
                }
            }
            return label;
        }
    }
}
