using System;
using System.Activities;
using System.Activities.Statements;
using System.Activities.Validation;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Contract;
using UiPath.Excel.Model;
using UiPath.Shared.Activities;
using UiPath.Shared.Contracts;
using UiPath.Excel.Helpers;
using UiPath.Excel.Helpers.ComApp;
using UiPath.Activities.Contracts;

namespace UiPath.Excel.Activities.Business
{
    /// <summary>
    /// Container for all activities that open an Excel file.
    /// Provides access to a <see cref="IWorkbookQuickHandle"/> instance.
    /// </summary>
    [MetadataInfo(Key = "UIAutomationHost")]
    [MetadataInfo(Key = "UIAutomationProcessNames", Value = "excel.exe")]
    [ToolboxItemFilter("Modern"), ToolboxItemFilter("Business")]
    public sealed class ExcelApplicationCard : NativeActivity
    {
        /// <summary>
        /// Field and activity names written to the audit log entry for each opened file.
        /// </summary>
        private const string AuditFileFieldName = "excelFile";
        private const string AuditActivityName = "Use Excel File";

        private IWorkbookQuickHandleInternal _workbookQuickHandle;
        private readonly Variable<IWorkbookQuickHandleInternal> _workbookQuickHandleVariable = new Variable<IWorkbookQuickHandleInternal>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ExcelApplicationCard"/> class.
        /// </summary>
        public ExcelApplicationCard()
        {
            Visible = true;
            AutoSave = true;
            CreateNewFile = true;
            EditPassword = null;
            Body = new ActivityAction<IWorkbookQuickHandle>
            {
                Argument = new DelegateInArgument<IWorkbookQuickHandle>(DefaultVariableName),
                Handler = new Sequence
                {
                    DisplayName = UiPath_Excel_Activities.Do
                }
            };
            // Placement outside an Excel process scope or SequenceX gives a warning, not an error,
            // because the last flag marks it as such.
            Constraints.Add(ActivityConstraints.HasParent<ExcelApplicationCard>(
                act => act.GetType().Name == typeof(ExcelProcessScopeX).Name ||
                       act.GetType().Name == typeof(SequenceX).Name, UiPath_Excel_Activities.Activity_ExcelApplicationCard_ValidationWarning_UseInsideProcessScope,
                true));
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="quickHandle">An existing instance of <see cref="IWorkbookQuickHandle"/></param>
        internal ExcelApplicationCard(IWorkbookQuickHandleInternal quickHandle) : this()
        {
            // A handle supplied here is reused by Execute instead of a new one being created.
            _workbookQuickHandle = quickHandle;
        }

        /// <summary>
        /// Gets or sets the path to the Excel workbook.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.File))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.WorkbookPathDisplayName))]
        [RequiredArgument]
        public InArgument<string> WorkbookPath { get; set; }

        /// <summary>
        /// Gets or sets the password for the Excel workbook.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.File))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.PasswordDisplayName))]
        public InArgument<string> Password { get; set; }

        /// <summary>
        /// Gets or sets the edit password for the Excel workbook.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.File))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.EditPasswordDisplayName))]
        [DefaultValue(null)]
        public InArgument<string> EditPassword { get; set; }

        /// <summary>
        /// Gets or sets whether the Excel workbook is opened in a visible Excel instance.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.VisibleDisplayName))]
        [DefaultValue(true)]
        [Browsable(false)]
        public bool Visible { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether the file should be created if it doesn't exist.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.CreateNewFileDisplayName))]
        [DefaultValue(true)]
        public bool CreateNewFile { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the file should be saved after every modification.
        /// </summary>
        [MetadataInfo(Key = "AutoSave")]
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.AutoSaveDisplayName))]
        [DefaultValue(true)]
        public bool AutoSave { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to open the file in ReadOnly mode.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.ReadOnlyDisplayName))]
        [DefaultValue(false)]
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to keep the file open after the Activity closes.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.KeepExcelFileOpenDisplayName))]
        [DefaultValue(false)]
        public bool KeepExcelFileOpen { get; set; }

        /// <summary>
        /// Gets or sets the path to the Excel template to use.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.TemplatePathDisplayName))]
        [Browsable(false)]
        [DefaultValue(null)]

        //this displays the [Clear] button 
        [MetadataInfo(Key = "ShowOnlyClear")]
        public InArgument<string> TemplatePath { get; set; }

        /// <summary>
        /// Gets or sets whether the template is enabled.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.UseTemplateDisplayName))]
        [DefaultValue(false)]
        [Browsable(false)]
        public bool UseTemplate { get; set; }

        /// <summary>
        /// Gets or sets the formatting mode for reading.
        /// </summary>
        [ArgumentSetting("UseExcelFile", "ReadFormatting")]
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.ReadFormatting))]
        public ReadFormattingOptions? ReadFormatting { get; set; }

        /// <summary>
        /// Gets or sets whether to resize the Excel.exe window when opened.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.ResizeWindowDisplayName))]
        public ResizeWindowOptions ResizeWindow { get; set; }

        /// <summary>
        /// Gets or sets the action to take with on the sensitivity label of the workbook.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.ExcelApplicationCard_SensitivityOperationDisplayName))]
        [LocalizedDescription(nameof(UiPath_Excel_Activities.ExcelApplicationCard_SensitivityOperationDescription))]
        public ExcelLabelOperation SensitivityOperation { get; set; }

        /// <summary>
        /// Gets or sets a unique identifier of a sensitivity label to apply to the workbook.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.ExcelApplicationCard_SensitivityLabelDisplayName))]
        [LocalizedDescription(nameof(UiPath_Excel_Activities.ExcelApplicationCard_SensitivityLabelDescription))]
        public InArgument<object> SensitivityLabel { get; set; }

        /// <summary>
        /// Gets or sets the container for all activities. 
        /// </summary>
        [Browsable(false)]
        public ActivityAction<IWorkbookQuickHandle> Body { get; set; }

        /// <summary>
        /// The name of the workbook variable
        /// </summary>
        public static readonly string DefaultVariableName = "Excel";

        // Returns a value that indicates whether the supplied object uses a LocalPath Workbook.
        private bool IsLocalPath()
        {
            // Reads the design-time value of the path; a path that is not a literal yields null
            // and is treated as local.
            string filePath = WorkbookPath?.GetInArgumentValue();

            if (filePath is null)
            {
                return true;
            }
            
            return filePath.IsLocalExcelFile();
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            metadata.AddImplementationVariable(_workbookQuickHandleVariable);
            metadata.AddDefaultExtensionProvider(() => new ExcelActivitiesControllerInit());
            WorkbookPath.AddPathValidationErrorIfNeeded(metadata.AddValidationError, UiPath_Excel_Activities.InvalidCharactersInPath_Exception);
            if (UseTemplate)
            {
                TemplatePath.AddPathValidationErrorIfNeeded(metadata.AddValidationError, UiPath_Excel_Activities.InvalidCharactersInPath_Exception);
            }

            // Both checks run only on literal paths; a URL path gets a warning that creating a new
            // file is unsupported and another that it opens read-only.
            if (CreateNewFile && !IsLocalPath())
            {
                metadata.AddValidationError(new ValidationError(UiPath_Excel_Activities.CreateNewNotSupportedWithURLs, true));
            }
            if (!IsLocalPath())
            {
                metadata.AddValidationError(new ValidationError(UiPath_Excel_Activities.ValidationError_ExcelURLsWillOpenReadOnly, true));
            }
            if (SensitivityOperation == ExcelLabelOperation.Add)
            {
                // Apply needs a label expression; other operations accept an empty label.
                if (SensitivityLabel?.Expression is null)
                {
                   metadata.AddValidationError(UiPath_Excel_Activities.ValidationError_SensitivityLabelIsRequired);
                }
            }
        }

        protected override void Execute(NativeActivityContext context)
        {
            var workbookPath = GetWorkbookPath(context);
            // Only non-local paths are capped, at 255 characters; local paths are validated by
            // GetWorkbookPath instead.
            if (!IsLocalPath() && workbookPath.Length > 255)
            {
                throw new ArgumentException(UiPath_Excel_Activities.LongUrlPath_Exception);
            }

            // Auditing happens before the controller lookup, so the path is logged even if the
            // scope then returns early.
            LogAuditInfo(context, workbookPath);

            // Resolve the global controller that provides the default workbook options
            IExcelActivitiesController excelController =
                context.GetExtension<IExcelActivitiesController>();

            // Without a controller the scope ends quietly after tracing, and the body never runs.
            if (excelController == null)
            {
                Trace.TraceError("ExcelApplicationCard: Failed to resolve global excel process controller");
                return;
            }

            // Fills ReadFormatting from project settings before it is passed to the handle.
            context.ApplyProjectSettingsToEnumProperty<ReadFormattingOptions>(context, this, nameof(ReadFormatting));

            // First, check if we are using ExcelProcess Scope, then the SequenceX scope
            var sequenceXScope = context.Properties.Find("SequenceXScope") as SequenceXScope;
            // An enclosing process scope takes priority over a SequenceX scope; with neither,
            // excelProcess stays null and a shared COM instance is used.
            var existingExcelProcess = (context.DataContext.GetProperties()["ExcelProcessScopeTag"]?.GetValue(context.DataContext)
                as IExcelProcess) ?? sequenceXScope?.ExcelProcess;

            var excelProcess = existingExcelProcess;
            // Controller options win over this activity's own Visible property.
            var defaultOptions = excelController.GetWorkbookOptions() ?? CreateOptionsFromProperties();
            if (Body != null)
            {
                // set the service so that we can use it for logging
                RuntimeLoggingService runtimeLogging = null;

                var service = context.GetExtension<IWorkflowRuntime>();

                if (service != null)
                {
                    runtimeLogging = new RuntimeLoggingService(service, context.WorkflowInstanceId);
                }

                // Keeps a handle supplied through the internal constructor; otherwise a fresh one
                // is created per run.
                IWorkbookQuickHandleInternal workbookQuickHandle = _workbookQuickHandle ?? new WorkbookQuickHandle();
                _workbookQuickHandle = null;
                _workbookQuickHandleVariable.Set(context, workbookQuickHandle);
                IExcelLabelObject labelObject;
                var label = SensitivityLabel.Get(context);

                // The label may be a label object or a plain label id string; any other value,
                // including null, means no label.
                if (label is IExcelLabelObject obj)
                {
                    labelObject = obj;
                }
                else if (label is string str)
                {
                    labelObject = new ExcelLabelObject { LabelId = str };
                }
                else
                {
                    labelObject = null;
                }

                InitializeQuickHandle(runtimeLogging, workbookQuickHandle, excelProcess, defaultOptions,
                    workbookPath, Password.Get(context), EditPassword.Get(context), CreateNewFile,
                    KeepExcelFileOpen, ReadFormatting, ReadOnly, ResizeWindow, AutoSave, SensitivityOperation, labelObject);

                // Exposes the handle to UI automation steps inside the body under this fixed key.
                context.Properties.Add("IRuntimeUiAutomationProvider", workbookQuickHandle);
                // The handle is released only in OnCompleted or OnFaulted, so it must stay open
                // until the body finishes.
                context.ScheduleAction<IWorkbookQuickHandle>(Body, workbookQuickHandle, OnCompleted, OnFaulted);
            }
        }

        private string GetWorkbookPath(ActivityContext context)
        {
            // The message includes DisplayName so the failing scope can be identified.
            var emptyPathErrorMessage = string.Format(UiPath_Excel_Activities.WorkbookPathEmptyException, DisplayName);
            var path = WorkbookPath.GetNotNullOrEmptyOrThrow(context, emptyPathErrorMessage);

            // Local paths are resolved to an absolute path, with the folder required to exist;
            // other paths are treated as SharePoint URLs and sanitized.
            return path.GetValidPath(() => WorkbookPath.GetValidAbsolutePath(context,
                    emptyPathErrorMessage,
                    UiPath_Excel_Activities.FolderDoesNotExistException,
                    UiPath_Excel_Activities.InvalidCharactersInPath_Exception),
                () => path.SanitizeExcelSharePointUrl());
        }

        private static void LogAuditInfo(ActivityContext context, string workbookPath)
        {
            // Audit failures are only traced so that logging can never stop the workbook from
            // opening.
            try
            {
                var message = string.Format(UiPath_Excel_Activities.ExcelApplicationCard_Audit, workbookPath);
                MessageLogAudit.Log(context, AuditActivityName, message,
                    new Dictionary<string, object>
                    {
                        {AuditFileFieldName, workbookPath}
                    });
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }
        }

        internal static void InitializeQuickHandle(RuntimeLoggingService runtimeLogging,
            IWorkbookQuickHandle workbookQuickHandle,
            IExcelProcess excelProcess,
            WorkbookDefaultOptions workbookDefaultOptions,
            string path,
            string password,
            string editPassword,
            bool createIfNotExist,
            bool keepExcelOpen,
            ReadFormattingOptions? readFormatting,
            bool readOnly,
            ResizeWindowOptions resizeWindow,
            bool saveChanges,
            ExcelLabelOperation? labelOperation = default,
            IExcelLabelObject labelObject = null)
        {
            // Keeping the file open maps to CloseWorkbook = false, and saveChanges drives
            // AutoSave.
            var args = new WorkbookArguments
            {
                Path = path,
                Password = password,
                AutoSave = saveChanges,
                CreateNew = createIfNotExist,
                EditPassword = editPassword,
                ReadOnly = readOnly,
                CloseWorkbook = !keepExcelOpen,
                ReadFormatting = readFormatting,
                ResizeWindow = resizeWindow,
                // Visible property may come from ExcelProcess scope or Properties should take priority (not always visible)
                Visible = excelProcess?.Visible ?? workbookDefaultOptions?.ShowExcelWindow ?? true,
                // Take ComApp settings if set otherwise use default
                ExcelStartMethod = workbookDefaultOptions?.ExcelStartMethod ?? ExcelStartMethod.Automation,
                SecondsToWaitForExcel = workbookDefaultOptions?.SecondsToWaitForExcel ?? 30,
                LoggingService = runtimeLogging,
                SensitivityOperation = labelOperation.GetValueOrDefault(),
                SensitivityLabel = labelObject
            };

            // Priority for Visible is the process scope, then defaults, then true; start method
            // defaults to COM, and the wait defaults to 30 seconds.
            ExtendedWorkbookFactory workbookFactory;

            if (excelProcess is null)
            {
                var mgr = ExcelComAppReferenceCountManager.Instance;
                // Uses the shared reference-counted Excel instance with a 3000 cache value; Excel
                // is killed when the job closes unless the file is kept open.
                var options = ComAppOptions.WithCache(3000);
                options.KillOnJobClose = !keepExcelOpen;

                workbookFactory = new ExtendedWorkbookFactory(args, mgr, options);
            }
            else
            {
                workbookFactory = new ExtendedWorkbookFactory(args, excelProcess);
            }

            // The workbook is opened right away, so open errors surface in Execute before the body
            // is scheduled.
            workbookQuickHandle.AsInternal().InitializeWorkbook(workbookFactory);
            workbookQuickHandle.AsInternal().OpenWorkbook();
        }

        /// <summary>
        /// It handles the callback of the <see cref="Body"/> action
        /// </summary>
        /// <param name="context">The activity context.</param>
        /// <param name="activityInstance">The activity instance.</param>
        private void OnCompleted(NativeActivityContext context, ActivityInstance activityInstance)
        {
            // Clearing the variable lets a later run start from a fresh handle.
            _workbookQuickHandleVariable.Get(context)?.Dispose();
            _workbookQuickHandleVariable.Set(context, null);
        }

        private void OnFaulted(NativeActivityFaultContext faultContext, Exception exception, ActivityInstance source)
        {
            // Cancels the body before disposing so child steps stop using the workbook first.
            faultContext.CancelChildren();

            _workbookQuickHandleVariable.Get(faultContext)?.Dispose();
            _workbookQuickHandleVariable.Set(faultContext, null);
        }

        /// <summary>
        /// Fallback when the controller gives no options; uses the same COM and 30-second defaults
        /// as InitializeQuickHandle.
        /// </summary>
        private WorkbookDefaultOptions CreateOptionsFromProperties()
        {
            return new WorkbookDefaultOptions
            {
                ShowExcelWindow = Visible,
                ExcelStartMethod = ExcelStartMethod.Automation,
                SecondsToWaitForExcel = 30
            };
        }
    }
}
