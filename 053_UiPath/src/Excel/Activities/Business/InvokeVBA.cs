/*
 * Runs a macro from a VBA code file in a workbook, passes values gathered from child activities as
 * its arguments, and returns the macro's result. InvokeVBAX is the parent: a constraint caps its
 * children at ExcelConstants.MaxNumberOfMacroArguments, and ValidateArguments checks the workbook,
 * file path and entry method. Each InvokeVBAArgumentX child appends its value to the Arguments
 * list of the shared ExecuteVBADescriptor. The parent's ExecuteDoWork hands that list to
 * InvokeVBAInternal and writes the return value to Result. COMException is rethrown as
 * ExcelException with an InvokeVBA message.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Activities.QuickHandle;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business;

[ToolboxItemFilter("Modern")]
[ToolboxItemFilter("Business")]
public class InvokeVBAX : BaseParentActivityWithDescriptor<InvokeVBAArgumentX, ExecuteVBADescriptor>
{
    public InvokeVBAX() : base(false)
    {
        // Having more children than the maximum produces the TooManyChildActivitiesFound message,
        // formatted with that maximum.
        Constraints.Add(ActivityConstraints.HasMaxNumberOfChildren(GetChildren, ExcelConstants.MaxNumberOfMacroArguments, string.Format(Resources.TooManyChildActivitiesFound, ExcelConstants.MaxNumberOfMacroArguments)));
    }

    protected override string DoDisplayName => Resources.Do;

    protected override string NoChildActivitiesFoundError => Resources.NoChildActivitiesFound;

    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.InvokeVBAX_WorkbookName))]
    [MetadataInfo(Key = "IsAutoFillTarget")]
    [RequiredArgument]
    public InArgument<IWorkbookQuickHandle> Workbook { get; set; }

    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.InvokeVBAX_EntryMethodNameDisplayName))]
    [RequiredArgument]
    [DefaultValue("Main")]
    public InArgument<string> EntryMethodName { get; set; }

    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.InvokeVBAX_CodeFilePathDisplayName))]
    [RequiredArgument]
    public InArgument<string> CodeFilePath { get; set; }

    [LocalizedCategory(nameof(Resources.Output))]
    [LocalizedDisplayName(nameof(Resources.InvokeVBAX_Result))]
    public OutArgument Result { get; set; }

    protected override void CacheMetadata(NativeActivityMetadata metadata)
    {
        base.CacheMetadata(metadata);
        // Result is a non-generic OutArgument, so it is registered in the metadata explicitly, by
        // name and direction.
        ActivityArgumentHelper.AddNonGenericArgumentToMetadata(Result, nameof(Result), metadata, ArgumentDirection.Out);
    }

    protected override void ValidateArguments(ActivityContext context)
    {
        CheckParams(Workbook.Get(context), CodeFilePath.Get(context), EntryMethodName.Get(context));
    }

    /// <summary>
    /// This catch also covers COM failures outside the macro call, such as while reading arguments
    /// or setting Result, and turns them into ExcelException.
    /// </summary>
    protected override void ExecuteDoWork(ActivityContext context, ExecuteVBADescriptor descriptor)
    {
        try
        {
            var workbookHandle = Workbook.Get(context);
            var codeFilePath = CodeFilePath.Get(context);
            var entryMethodname = EntryMethodName.Get(context);

            var res = InvokeVBAInternal(workbookHandle, codeFilePath, entryMethodname, descriptor.Arguments);
            ActivityArgumentHelper.SetArgumentResult(Result, context, res);
        }
        catch (COMException ex)
        {
            throw new ExcelException(ex.GetMessage(ExcelContext.InvokeVBA), ex);
        }
    }

    /// <summary>
    /// The checks run in order (workbook, then path, then entry method), so only the first failing
    /// input is reported. Empty strings fail the same way as null.
    /// </summary>
    internal static void CheckParams(IWorkbookQuickHandle workbook, string codeFilePath, string entryMethodname)
    {
        if (workbook == null)
            throw new ArgumentNullException(Resources.InvokeVBAX_Workbook_Null);

        if (codeFilePath.IsNullOrEmpty())
            throw new ArgumentNullException(Resources.InvokeVBAX_CodeFilePath_Null);

        if (entryMethodname.IsNullOrEmpty())
            throw new ArgumentNullException(Resources.InvokeVBAX_EntryMethodName_Null);
    }

    internal static object InvokeVBAInternal(IWorkbookQuickHandle handle, string codeFilePath, string entryMethodname, IList<object> arguments)
    {
        try
        {
            // The argument list is handed over as gathered, so the macro receives values in the
            // order the children added them.
            return handle.AsInternal().GetWorkbook().InvokeVBA(codeFilePath, entryMethodname, arguments);
        }
        catch (COMException ex)
        {
            throw new ExcelException(ex.GetMessage(ExcelContext.InvokeVBA), ex);
        }
    }
}

[Browsable(false)]
public class InvokeVBAArgumentX : BaseChildActivityWithDescriptor<InvokeVBAX, ExecuteVBADescriptor>
{
    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.ExecuteMacro_Argument_Value))]
    [RequiredArgument]
    public InArgument<object> ArgumentValue { get; set; }

    protected override string ActivityInScopeValidationMessage => Resources.ValidationMessage;

    protected override void ExecuteDoWork(ActivityContext context, ExecuteVBADescriptor descriptor)
    {
        // A null value throws ExecuteMacro_Argument_ValueNull, so this path never adds null to the
        // list.
        var value = ArgumentValue.GetNotNullOrThrow(context, Resources.ExecuteMacro_Argument_ValueNull);
        descriptor.Arguments.Add(value);
    }

    protected override void ValidateArguments(ActivityContext context)
    {
        // Validation applies the same non-null rule that ExecuteDoWork enforces, but it discards
        // the value.
        ArgumentValue.GetNotNullOrThrow(context, Resources.ExecuteMacro_Argument_ValueNull);
    }
}
