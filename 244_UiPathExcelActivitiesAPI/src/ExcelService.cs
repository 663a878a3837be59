/*
 * Turns option objects into workbook handles and Excel processes for callers of the public API.
 * UseWorkBook builds a workbook from a path and wraps it in a WorkHandle. UseExcelFile fills
 * missing settings from the project's runtime workbook defaults and lets ExcelApplicationCard set
 * up a quick handle. ExcelProcessScope merges scope options with runtime project settings before
 * asking a factory for a process. The shorter overloads only build an options object and forward
 * to these.
 */
using UiPath.Excel.Activities.API.Models;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Properties;
using UiPath.Robot.Activities.Api;

namespace UiPath.Excel.Activities.API;

internal class ExcelService : IExcelService
{
    /// <summary>
    /// Runtime used to read project-level Excel settings; it is shared by UseExcelFile and
    /// ExcelProcessScope.
    /// </summary>
    private IExecutorRuntime _executorRuntime;
    public ExcelService(IExecutorRuntime executorRuntime)
    {
        _executorRuntime = executorRuntime;
    }

    public IWorkHandle UseWorkBook(WorkbookOptions options)
    {
        // Options must not be null, because its members are read directly; unlike
        // ExcelProcessScope, this method has no fallback for null.
        var wb = WorkbookUtils.ConstructWorkbook(options.Path, options.Password, options.CreateNew);
        return new WorkHandle(wb);
    }

    public IWorkHandle UseWorkBook(string path)
    {
        // Password stays null and CreateNew keeps its default of true, so a missing file is
        // created.
        return UseWorkBook(new WorkbookOptions { Path = path });
    }

    public IWorkbookQuickHandle UseExcelFile(UseOptions options)
    {
        var excelProcess = options.ExcelProcess;
        var path = options.Path;
        var pwd = options.Password;
        var editPasword = options.EditPassword;
        var createIfNotExist = options.CreateIfNotExist;
        var keepExcelOpened = options.KeepExcelOpen;
        var readFormatting = options.ReadFormatting;
        var readonlyOption = options.ReadOnly;
        var resizeWindow = options.ResizeWindow;
        var saveChanges = options.SaveChanges;
        var sensitivityOperation = options.SensitivityOperation;
        var sensitivityLabel = options.SensitivityLabel;

        var workbookDefaultOptions = RuntimeProjectSettingsHelper.GetProjectWorbookOptionsAtRuntime(_executorRuntime);
        // Only ReadFormatting falls back to the project default, and a value set by the caller
        // wins over it.
        readFormatting ??= workbookDefaultOptions.ReadFormatting;
        var quickHandler = new WorkbookQuickHandle();
        // The quick handle starts empty and is filled in place by this call before it is returned.
        ExcelApplicationCard.InitializeQuickHandle(null, quickHandler, excelProcess, workbookDefaultOptions,
                path, pwd, editPasword, createIfNotExist, keepExcelOpened, readFormatting, readonlyOption,
                resizeWindow, saveChanges, sensitivityOperation, sensitivityLabel);
        return quickHandler;
    }

    public IWorkbookQuickHandle UseExcelFile(string path)
    {
        return UseExcelFile(new UseOptions { Path = path, CreateIfNotExist = true, SaveChanges = true });
    }

    public IWorkbookQuickHandle UseExcelFile(string path, bool saveChanges, bool createIfNotExist)
    {
        return UseExcelFile(new UseOptions { Path = path, SaveChanges = saveChanges, CreateIfNotExist = createIfNotExist });
    }

    public IExcelProcess ExcelProcessScope(ScopeOptions options)
    {
        // Null options become a ScopeOptions with every property null, leaving each setting for
        // the project settings step to resolve.
        options ??= new ScopeOptions();
        var displayAlerts = options.DisplayAllerts;
        var existingProcessAction = options.ExistingProcessAction;
        var fileConflictResolution = options.FileConflictResolution;
        var launchMethod = options.LaunchMethod;
        var launchTimeout = options.LaunchTimeout;
        var macroSetting = options.MacroSetting;
        var processMode = options.ProcessMode;
        var showExcelWindow = options.ShowExcelWindow;

        // The locals are passed by ref so the project settings can replace them, which is why this
        // must run before CreateExcelOptions reads them.
        RuntimeProjectSettingsHelper.ApplyExcelRuntimeProjectSettings(_executorRuntime,
            ref displayAlerts, ref existingProcessAction, ref fileConflictResolution, ref launchMethod,
            ref launchTimeout, ref macroSetting, ref processMode, ref showExcelWindow);

        var (startOption, processOptions) = ExcelProcessScopeX.CreateExcelOptions(
            displayAlerts, existingProcessAction, fileConflictResolution, launchMethod,
            launchTimeout, macroSetting, processMode, showExcelWindow);
        return new ExcelProcessFactory().GetProcess(startOption, processOptions);
    }

    public IExcelProcess ExcelProcessScope()
    {
        return ExcelProcessScope(null);
    }
}
