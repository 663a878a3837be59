using System;
using System.Activities;
using System.Activities.Hosting;
using System.Activities.Statements;
using System.ComponentModel;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;
using UiPath.Shared.Contracts;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities.Business;

/// <summary>
/// Allow consecutive activities to use the excel process defined in this scope
/// </summary>
[ToolboxItemFilter("Modern")]
[ToolboxItemFilter("Business")]
public class ExcelProcessScopeX : NativeActivity
{
    /// <summary>
    /// Name of the body's delegate argument, so child activities can resolve the process this scope
    /// hands to the body.
    /// </summary>
    internal const string ExcelProcessScopeTag = "ExcelProcessScopeTag";

    private readonly IExcelProcessFactory _excelProcessFactory;

    /// <summary>
    /// Held as instance state so the completion, fault, abort and cancel paths can all reach the
    /// same process and quit it.
    /// </summary>
    private IExcelProcess _excelProcess;
    /// <summary>
    /// Disposing this token pops the scope pushed in Execute; it stays null if Execute returned
    /// early.
    /// </summary>
    private IDisposable _scopeToken;

    /// <summary>
    /// Gets or sets the activity body
    /// </summary>
    [Browsable(false)]
    public ActivityAction<IExcelProcess> Body { get; set; }

    /// <summary>
    /// Gets or sets the process mode
    /// </summary>
    [ArgumentSetting("ExcelProcessScope", "ProcessMode")]
    [LocalizedCategory(nameof(Resources.Options))]
    [LocalizedDisplayName(nameof(Resources.Activity_ExcelProcessScopeX_Property_ProcessMode_Name))]
    public ExcelProcessMode? ProcessMode { get; set; }

    /// <summary>
    /// Gets or sets a value that specifies how the Excel process should be started if there is no existing process
    /// that can be attached to
    /// </summary>
    [ArgumentSetting("StartExcel", "LaunchExcelMethod")]
    [LocalizedCategory(nameof(Resources.Options))]
    [LocalizedDisplayName(nameof(Resources.Activity_ExcelProcessScopeX_Property_LaunchMethod_Name))]
    public ExcelStartMethod? LaunchMethod { get; set; }

    /// <summary>
    /// Gets or sets the time in seconds to wait for the excel process to be visible on the desktop
    /// </summary>
    [LocalizedCategory(nameof(Resources.Options))]
    [LocalizedDisplayName(nameof(Resources.Activity_ExcelProcessScopeX_Property_LaunchTimeout_Name))]
    public int? LaunchTimeout { get; set; }

    /// <summary>
    /// Gets or sets a value that specifies how conflicts in file paths should be resolved.
    /// </summary>
    [ArgumentSetting("ExcelProcessScope", "FileConflictResolution")]
    [LocalizedDisplayName(nameof(Resources.Activity_ExcelProcessScopeX_Property_FileConflictResolution_Name))]
    [LocalizedCategory(nameof(Resources.Options))]
    public ExcelFileConflictResolution? FileConflictResolution { get; set; }

    /// <summary>
    /// Gets or sets a value that specifies how an existing process that is reported to have the same file path
    /// should be handled.
    /// </summary>
    [ArgumentSetting("ExcelProcessScope", "ExistingProcessAction")]
    [LocalizedCategory(nameof(Resources.Options))]
    [LocalizedDisplayName(nameof(Resources.Activity_ExcelProcessScopeX_Property_ExistingProcessAction_Name))]
    public ExistingExcelProcessAction? ExistingProcessAction { get; set; }

    /// <summary>
    /// Gets or sets a value that specifies whether alerts such as "file with same name already exists, overwrite?"
    /// are displayed or suppressed
    /// </summary>
    [LocalizedCategory(nameof(Resources.Options))]
    [LocalizedDisplayName(nameof(Resources.Activity_ExcelProcessScopeX_Property_DisplayAlerts_Name))]
    public bool? DisplayAlerts { get; set; }

    /// <summary>
    /// Gets or sets a value that indicates whether Excel should be visible after the call is made or hidden
    /// </summary>
    [LocalizedCategory(nameof(Resources.Options))]
    [LocalizedDisplayName(nameof(Resources.Activity_ExcelProcessScopeX_Property_ShowExcelWindow_Name))]
    public bool? ShowExcelWindow { get; set; }
    [ArgumentSetting("ExcelProcessScope", "MacroSettings")]
    [LocalizedCategory(nameof(Resources.Options))]
    [LocalizedDisplayName(nameof(Resources.Activity_ExcelProcessScopeX_Property_MacroSettings))]
    public MacroSetting? MacroSettings { get; set; }

    /// <summary>
    /// The public parameterless constructor is what the designer and runtime use; the internal
    /// overload lets a different factory be supplied.
    /// </summary>
    public ExcelProcessScopeX() : this(excelProcessFactory: new ExcelProcessFactory()) { }

    internal ExcelProcessScopeX(IExcelProcessFactory excelProcessFactory)
    {
        // A default body with an empty sequence, so dropping the scope into a workflow gives a
        // place for children without extra setup.
        Body = new ActivityAction<IExcelProcess>
        {
            Argument = new DelegateInArgument<IExcelProcess>(ExcelProcessScopeTag),
            Handler = new Sequence { DisplayName = Resources.Do },
        };

        _excelProcessFactory = excelProcessFactory;
    }

    protected override void Execute(NativeActivityContext context)
    {
        // Without the controller extension nothing can find the process, so the scope only traces
        // the failure and completes without running its body.
        var controller = context.GetExtension<IExcelProcessScopeController>();
        if (controller is null)
        {
            System.Diagnostics.Trace.TraceError($"{nameof(ExcelProcessScopeX)}: Failed to resolve excel process scope controller");
            return;
        }
        // Must run before the options are built, because it fills unset properties from project
        // settings and those values feed the options below.
        ApplyProjectSettings(context);

        var (excelOptions, processOptions) = CreateExcelOptions(
            displayAllerts: DisplayAlerts,
            existingProcessAction: ExistingProcessAction,
            fileConflictResolution: FileConflictResolution,
            launchMethod: LaunchMethod,
            launchTimeout: LaunchTimeout,
            macroSetting: MacroSettings,
            processMode: ProcessMode,
            showExcelWindow: ShowExcelWindow);

        // If the factory gives no process, the scope ends here: no scope is pushed and the body
        // never runs.
        _excelProcess = _excelProcessFactory.GetProcess(excelOptions, processOptions);
        if (_excelProcess is null)
        {
            return;
        }

        // The scope is pushed before the body is scheduled, so every child activity sees this
        // process as the current one.
        _scopeToken = controller.PushScope(
            new ExcelProcessScope(() => _excelProcess, ProcessScopeKind.ProcessScopeActivity)
        );

        // Both callbacks quit the process, so it lives only as long as the body runs.
        if (Body != null)
            context.ScheduleAction(Body, _excelProcess, OnCompleted, OnFaulted);
    }

    protected override void Abort(NativeActivityAbortContext context)
    {
        base.Abort(context);
        // Abort and cancel do not pass through OnCompleted, so the process has to be closed here
        // as well.
        CloseExcelProcess();
    }

    protected override void Cancel(NativeActivityContext context)
    {
        base.Cancel(context);
        CloseExcelProcess();
    }

    private void ApplyProjectSettings(NativeActivityContext context)
    {
        context.ApplyProjectSettingsToEnumProperty<ExcelStartMethod>(this, nameof(this.LaunchMethod));
        context.ApplyProjectSettingsToEnumProperty<ExcelFileConflictResolution>(this, nameof(this.FileConflictResolution));
        context.ApplyProjectSettingsToEnumProperty<ExistingExcelProcessAction>(this, nameof(this.ExistingProcessAction));
        context.ApplyProjectSettingsToEnumProperty<ExcelProcessMode>(this, nameof(this.ProcessMode));

        context.ApplyProjectSettingsToEnumProperty<MacroSetting>(this, nameof(MacroSettings));

        // These fill only values still null; a value set on the activity always wins over the
        // project setting.
        DisplayAlerts = DisplayAlerts ?? context.GetSettingOrDefault(ArgumentSettingAttribute.GetSettingsKey("ExcelVisibility", nameof(DisplayAlerts)), false);
        ShowExcelWindow = ShowExcelWindow ?? context.GetSettingOrDefault(ArgumentSettingAttribute.GetSettingsKey("ExcelVisibility", nameof(ShowExcelWindow)), false);
        LaunchTimeout = LaunchTimeout ?? context.GetSettingOrDefault(ArgumentSettingAttribute.GetSettingsKey("StartExcel", "LaunchExcelTimeout"), RuntimeProjectSettingsHelper.DefaultLaunchExcelTimeout);
    }

    private void OnCompleted(NativeActivityContext context, ActivityInstance activityInstance)
    {
        CloseExcelProcess();
    }

    /// <summary>
    /// The process is quit before the remaining children are cancelled.
    /// </summary>
    private void OnFaulted(NativeActivityFaultContext faultContext, Exception exception, ActivityInstance source)
    {
        CloseExcelProcess();
        faultContext.CancelChildren();
    }

    private void CloseExcelProcess()
    {
        // The scope is popped before Quit, so nothing can resolve a process that is closing.
        _scopeToken?.Dispose();
        _excelProcess?.Quit();
    }
    /// <summary>
    /// Turns the nullable properties into concrete options. Unset values become the enum default,
    /// false for alerts and visibility, Isolated for the process mode and 20 seconds for the
    /// timeout.
    /// </summary>
    internal static (ExcelStartOptions ExcelOptions, ExcelProcessOptions ProcessOptions) CreateExcelOptions(
        bool? displayAllerts,
        ExistingExcelProcessAction? existingProcessAction,
        ExcelFileConflictResolution? fileConflictResolution,
        ExcelStartMethod? launchMethod,
        int? launchTimeout,
        MacroSetting? macroSetting,
        ExcelProcessMode? processMode,
        bool? showExcelWindow)
    {
        return (
            ExcelOptions: new ExcelStartOptions
            {
                SecondsToWait = launchTimeout ?? RuntimeProjectSettingsHelper.DefaultLaunchExcelTimeout,
                StartMethod = launchMethod ?? default,
            },
            ProcessOptions: new ExcelProcessOptions
            {
                DisplayAlerts = displayAllerts ?? false,
                Visible = showExcelWindow ?? false,
                ExcelFileConflictResolution = fileConflictResolution ?? default,
                ExcelProcessMode = processMode ?? ExcelProcessMode.AlwaysCreateNew,
                ExistingExcelProcessAction = existingProcessAction ?? default,
                MacroSettings = macroSetting ?? default
            });
    }
}
