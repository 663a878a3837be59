/*
 * Runs a named macro in an Excel workbook, passing it arguments gathered from child activities.
 * Each ExecuteMacroArgumentX child evaluates its ArgumentValue, rejects null, and appends the
 * value to the Arguments list of the ExecuteMacroDescriptor it shares with the parent. The list
 * order therefore follows the order in which the children add to it. The parent's
 * ExecuteDoWorkAsync reads the workbook handle and the macro name, and runs the macro on a
 * thread-pool task with that list. It then returns a callback that writes the macro's return
 * object to the untyped Result argument.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities.Business;

/// <summary>
/// Run macro
/// </summary>
[ToolboxItemFilter("Modern")]
[ToolboxItemFilter("Business")]
public class ExecuteMacroX : BaseParentActivityWithDescriptor<ExecuteMacroArgumentX, ExecuteMacroDescriptor>
{
    /// <summary>
    /// Excel Workbook handle
    /// </summary>
    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.ExecuteMacro_WorkbookName))]
    [MetadataInfo(Key = "IsAutoFillTarget")]
    [RequiredArgument]
    public InArgument<IWorkbookQuickHandle> Workbook { get; set; }


    /// <summary>
    /// The macro name
    /// </summary>
    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.ExecuteMacro_MacroName))]
    [RequiredArgument]
    public InArgument<string> MacroName { get; set; }

    /// <summary>
    /// The macro result
    /// </summary>
    [LocalizedCategory(nameof(Resources.Output))]
    [LocalizedDisplayName(nameof(Resources.ExecuteMacro_MacroResult))]
    public OutArgument Result { get; set; }

    /// <summary>
    /// Execution Message to display in the designer
    /// </summary>
    protected override string DoDisplayName
    {
        get { return Resources.Do; }
    }

    /// <summary>
    /// The error message reported if use has no children
    /// </summary>
    protected override string NoChildActivitiesFoundError
    {
        get { return Resources.NoChildActivitiesFound; }
    }

    public ExecuteMacroX() : base(usagePattern: false)
    {
        // The constraint rejects a body with more children than
        // ExcelConstants.MaxNumberOfMacroArguments. The error message is formatted with the same
        // limit, so it shows the allowed count.
        Constraints.Add(ActivityConstraints.HasMaxNumberOfChildren<BaseParentActivityWithDescriptor<ExecuteMacroArgumentX, ExecuteMacroDescriptor>>(BaseParentActivityWithDescriptor<ExecuteMacroArgumentX, ExecuteMacroDescriptor>.GetChildren, ExcelConstants.MaxNumberOfMacroArguments,
            string.Format(Resources.TooManyChildActivitiesFound, ExcelConstants.MaxNumberOfMacroArguments)));
    }

    /// <summary>
    /// Add options for the editing mode
    /// </summary>
    /// <param name="metadata">Metadate available for use</param>
    protected override void CacheMetadata(NativeActivityMetadata metadata)
    {
        base.CacheMetadata(metadata);
        // Result is an untyped OutArgument, so it is registered here as an Out argument under its
        // property name. It joins the arguments registered by the base call, which lets the
        // completion callback set it.
        ActivityArgumentHelper.AddNonGenericArgumentToMetadata(Result, nameof(Result), metadata, ArgumentDirection.Out);
    }

    protected override void ValidateArguments(ActivityContext context)
    {
        CheckParams(Workbook.Get(context), MacroName.Get(context));
    }

    protected override async Task<Action<NativeActivityContext>> ExecuteDoWorkAsync(ActivityContext context, ExecuteMacroDescriptor descriptor)
    {
        var handle = Workbook.Get(context);
        var message = MacroName.Get(context);

        // The macro runs on a thread-pool task so the await does not block the workflow thread. It
        // receives the list that the child activities filled.
        var result = await Task.Run(() => ExecuteMacroInternal(handle, message, descriptor.Arguments));

        // Setting Result is deferred into the returned callback, because argument values are set
        // through the resume context rather than inside the task.
        return resumeContext =>
        {
            ActivityArgumentHelper.SetArgumentResult(Result, resumeContext, result);
        };
    }

    /// <summary>
    /// An empty macro name is rejected the same way as a null one. The handle is checked first, so
    /// when both inputs are missing only the workbook error is reported.
    /// </summary>
    internal static void CheckParams(IWorkbookQuickHandle handle, string macroName)
    {
        if (handle == null)
            throw new ArgumentNullException(Resources.ExecuteMacro_Workbook_Null);

        if (macroName.IsNullOrEmpty())
            throw new ArgumentNullException(Resources.ExecuteMacro_MacroName_Null);
    }

    internal static object ExecuteMacroInternal(IWorkbookQuickHandle handle, string macroName, IList<object> macroArguments)
    {
        // The public handle is converted to its internal form to reach the workbook that runs the
        // macro. The macro's return value is passed back unchanged, including null.
        var wb = handle.AsInternal().GetWorkbook();
        return wb.ExecuteMacro(macroName, macroArguments);
    }
}

/// <summary>
/// Child activity to create a macro argument
/// </summary>
[Browsable(false)]
public class ExecuteMacroArgumentX : BaseChildActivityWithDescriptor<ExecuteMacroX, ExecuteMacroDescriptor>
{
    /// <summary>
    /// Macro argument value
    /// </summary>
    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.ExecuteMacro_Argument_Value))]
    [RequiredArgument]
    public InArgument<object> ArgumentValue { get; set; }

    /// <summary>
    /// Validation message to display in the designer
    /// </summary>
    protected override string ActivityInScopeValidationMessage
    {
        get { return Resources.ValidationMessage; }
    }

    /// <summary>
    /// Each child adds exactly one value. The macro therefore gets one argument per child, ordered
    /// by when this method runs for each child.
    /// </summary>
    protected override void ExecuteDoWork(ActivityContext context, ExecuteMacroDescriptor descriptor)
    {
        var value = ActivityArgumentHelper.GetNotNullOrThrow(ArgumentValue, context, Resources.ExecuteMacro_Argument_ValueNull);
        descriptor.Arguments.Add(value);
    }

    protected override void ValidateArguments(ActivityContext context)
    {
        // Validation repeats the null check without adding to the list, so a null value is
        // reported at validation as well as at execution.
        ActivityArgumentHelper.GetNotNullOrThrow(ArgumentValue, context, Resources.ExecuteMacro_Argument_ValueNull);
    }
}

/// <summary>
/// Shared by the parent and its children for one execution. The getter-only list is created with
/// the descriptor and is only appended to by the children.
/// </summary>
public class ExecuteMacroDescriptor
{
    public List<object> Arguments { get; } = new();
}
