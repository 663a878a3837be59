/*
 * Adds a named worksheet to a workbook and returns a reference to it. ExecuteAsync rejects a
 * missing handle or name, runs the insert inside Task.Run, and sets ReferenceNewSheetAs in the
 * callback it returns.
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
public class InsertSheetX : ExcelBusinessActivity
{
    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.InsertSheetWorkbookDisplayName))]
    [MetadataInfo(Key = "IsAutoFillTarget")]
    [RequiredArgument]
    public InArgument<IWorkbookQuickHandle> Workbook { get; set; }

    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.InsertSheetNameDisplayName))]
    [RequiredArgument]
    public InArgument<string> Name { get; set; }

    [MetadataInfo(Key = "DropdownOptions", Value = "ShowUseSavedValues")]
    [MetadataInfo(Key = "DropdownOptions", Value = "ShowClear")]
    [MetadataInfo(Key = "DropdownOptions", Value = "ShowAdvancedEditor")]
    [LocalizedCategory(nameof(Resources.Output))]
    [LocalizedDisplayName(nameof(Resources.InsertSheetReferenceNameDisplayName))]
    [DefaultValue(null)]
    public OutArgument<ISheetRef> ReferenceNewSheetAs { get; set; }

    protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(
        AsyncCodeActivityContext context,
        CancellationToken cancellationToken)
    {
        var workbookHandle = Workbook.Get(context);
        var name = Name.Get(context);

        CheckParams(workbookHandle, name);

        object insertedSheet = null;
        // The lambda captures the sheet reference in a local because the awaited task's value is
        // not read directly.
        await Task.Run(() => insertedSheet = InsertSheetInternal(workbookHandle, name), cancellationToken);

        return resumeContext =>
        {
            ActivityArgumentHelper.SetArgumentResult(ReferenceNewSheetAs, resumeContext, insertedSheet);
        };
    }

    /// <summary>
    /// A null workbook handle, or a null or empty name, throws before any workbook call. The name
    /// is not otherwise checked here, for example against existing sheets.
    /// </summary>
    internal static void CheckParams(IWorkbookQuickHandle workbook, string sheetName)
    {
        if (workbook == null)
            throw new ArgumentNullException(Resources.InsertSheetWorkbookDisplayName);

        if (sheetName.IsNullOrEmpty())
            throw new ArgumentNullException(Resources.InsertSheetNameDisplayName);
    }

    /// <summary>
    /// The sheet must be inserted first, because the reference is then looked up on the public
    /// handle by the same name. The returned ISheetRef is therefore resolved by that name.
    /// </summary>
    internal static ISheetRef InsertSheetInternal(IWorkbookQuickHandle handle, string sheetName)
    {
        handle.AsInternal().GetWorkbook().InsertSheet(sheetName);
        return handle.Sheet[sheetName];
    }
}
