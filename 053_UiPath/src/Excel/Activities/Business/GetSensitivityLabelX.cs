/*
 * Reads the sensitivity label of a workbook and returns it through an output argument.
 * ExecuteAsync takes the workbook handle from the context and runs the lookup inside Task.Run. It
 * writes the label only in the callback it returns, using the resume context that callback
 * receives.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Activities.QuickHandle;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business;

[ToolboxItemFilter("Modern")]
[ToolboxItemFilter("Business")]
public class GetSensitivityLabelX : ExcelBusinessActivity
{
    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.Activitity_GetSensitivityLabelX_WorkbookDisplayName))]
    [MetadataInfo(Key = "IsAutoFillTarget")]
    [RequiredArgument]
    public InArgument<IWorkbookQuickHandle> Workbook { get; set; }

    [LocalizedCategory(nameof(Resources.Output))]
    [LocalizedDisplayName(nameof(Resources.Activitity_GetSensitivityLabelX_SensitivityLabelDisplayName))]
    [LocalizedDescription(nameof(Resources.Activitity_GetSensitivityLabelX_SensitivityLabelDescription))]
    public OutArgument<IExcelLabelObject> SensitivityLabel { get; set; }

    protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(
        AsyncCodeActivityContext context,
        CancellationToken cancellationToken)
    {
        var file = Workbook.Get(context);

        IExcelLabelObject label = null;
        // The lambda stores the label in a local because the awaited task's value is not used. The
        // token can only cancel the task before it starts running.
        await Task.Run(() => label = GetSensitivityLabelInternal(file), cancellationToken);

        return resumeContext =>
        {
            ActivityArgumentHelper.SetArgumentResult(SensitivityLabel, resumeContext, label);
        };
    }

    /// <summary>
    /// Unwraps the public handle to its internal workbook before asking WorkbookApplication for the
    /// label.
    /// </summary>
    internal static IExcelLabelObject GetSensitivityLabelInternal(IWorkbookQuickHandle workbook)
        => WorkbookApplication.GetSensitivityLabel(workbook.AsInternal().GetWorkbook());
}
