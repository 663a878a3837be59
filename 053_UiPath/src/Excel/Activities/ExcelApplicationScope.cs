using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.ComponentModel;
using UiPath.Excel.Activities.Properties;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Sets which instance of Excel the activities inside will be used against
    /// Excel files can be either created new or opened from an existing file
    /// This excel instance is then used to execute all actions in tasks inside
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelApplicationScope : NativeActivity
    {
        /// <summary>
        /// Set by Execute, then read by the completion and fault callbacks; held per run so
        /// concurrent runs of one activity instance keep their own workbook. Null if opening failed.
        /// </summary>
        private readonly Variable<WorkbookApplication> _workbookVariable = new Variable<WorkbookApplication>();

        /// <summary>
        /// The body of the ExcelApplicationScope represented by a sequence of activities
        /// such as ReadRange, WriteRange, etc.
        /// </summary>
        [Browsable(false)]
        public ActivityAction<WorkbookApplication> Body { get; set; }

        /// <summary>
        /// The Password of the Excel workbook.
        /// </summary>
        [LocalizedCategory("File")]
        [LocalizedDisplayName("PasswordDisplayName")]
        public InArgument<string> Password { get; set; }

        /// <summary>
        /// The Password of the Excel workbook used for editing
        /// </summary>
        [LocalizedCategory("File")]
        [LocalizedDisplayName("EditPasswordDisplayName")]
        [DefaultValue(null)]
        public InArgument<string> EditPassword { get; set; }

        /// <summary>
        /// The path of the Excel file with which to work.
        /// </summary>
        [LocalizedCategory("File")]
        [LocalizedDisplayName("WorkbookPathDisplayName")]
        [RequiredArgument]
        [OverloadGroup("New Workbook File")]
        public InArgument<string> WorkbookPath { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Excel Application is visible.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName("VisibleDisplayName")]
        [DefaultValue(true)]
        public bool Visible { get; set; }

        /// <summary>
        /// Create a new Excel file if the given path does not point to an existing file.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName("CreateNewFileDisplayName")]
        [DefaultValue(true)]
        public bool CreateNewFile { get; set; }

        /// <summary>
        /// When editing spreadsheets, auto save them after writing or other actions.
        /// </summary>
        [LocalizedCategoryAttribute("Options")]
        [LocalizedDisplayName("AutoSaveDisplayName")]
        [DefaultValue(true)]
        public bool AutoSave { get; set; }

        /// <summary>
        /// Open the file in read-only mode.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName("ReadOnlyDisplayName")]
        [DefaultValue(false)]
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to start Excel as a process.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName("StartAsProcess")]
        [LocalizedDescription("StartAsProcessDescription")]
        [DefaultValue(false)]
        public bool StartAsProcess { get; set; }

        /// <summary>
        /// Gets or sets an enumeration value
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName("MacroSettingDisplayName")]
        [LocalizedDescription("MacroSettingDescription")]
        [DefaultValue(default(MacroSetting))]
        public MacroSetting MacroSetting { get; set; }


        /// <summary>
        /// Gets or sets an enumeration value
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName("ExcelApplicationCard_SensitivityOperationDisplayName")]
        [LocalizedDescription("ExcelApplicationCard_SensitivityOperationDescription")]
        public ExcelLabelOperation SensitivityOperation { get; set; }

        /// <summary>
        /// The sensitivity label, given as a label object or as a label id
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName("ExcelApplicationCard_SensitivityLabelDisplayName")]
        [LocalizedDescription("ExcelApplicationCard_SensitivityLabelDescription")]
        public InArgument<object> SensitivityLabel { get; set; }
        /// <summary>
        /// A workbook object on which the activities inside will execute actions.
        /// Can be used instead of Excel file path (WorkbookPath input parameter)
        /// </summary>
        [LocalizedCategory("UseExistingWorkbook")]
        [LocalizedDisplayName("ExistingWorkbookDisplayName")]
        [RequiredArgument]
        [DefaultValue(null)]
        [OverloadGroup("Existing Workbook File")]
        public InArgument<WorkbookApplication> ExistingWorkbook { get; set; }

        /// <summary>
        /// The resulting workbook
        /// </summary>
        [LocalizedCategory("Output")]
        [LocalizedDisplayName("WorkbookDisplayName")]
        [DefaultValue(null)]
        public OutArgument<WorkbookApplication> Workbook { get; set; }

        /// <summary>
        /// InArgument that will process the value of instanceCachePeriod
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName("InstanceCachePeriodDisplayName")]
        [LocalizedDescription("InstanceCachePeriodDescription")]
        public InArgument<int> InstanceCachePeriod { get; set; } = 3000;

        /// <summary>
        /// Name given to the Body delegate argument; activities inside the scope find the workbook
        /// under this name.
        /// </summary>
        internal static string WorkbookScopePropertyTag => "ExcelWorkbookScope";

        /// <summary>
        /// Design-time checks only see literal values; expressions are checked again at run time in
        /// Execute.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            metadata.AddImplementationVariable(_workbookVariable);

            // Check for negative values.
            if (InstanceCachePeriod?.Expression is Literal<int> literal && literal.Value < 0)
            {
                metadata.AddValidationError(UiPath_Excel_Activities.NegativeTimeoutExceptionMessage);
            }

            // Setting a label needs a label to set, so an empty SensitivityLabel is rejected only
            // for the Set operation.
            if (SensitivityOperation == ExcelLabelOperation.Add)
            {
                if (SensitivityLabel?.Expression == null)
                {
                    metadata.AddValidationError(UiPath_Excel_Activities.ValidationError_SensitivityLabelIsRequired);
                }
            }
        }

        /// <summary>
        /// The default factory attaches to an already open workbook or opens a new one; the
        /// internal constructor lets another factory be passed in.
        /// </summary>
        public ExcelApplicationScope()
            : this(args => WorkbookApplication.AttachOrCreateNew(args))
        { }

        /// <summary>
        /// Property initialisers and these defaults must agree with the DefaultValue attributes, or
        /// the designer shows values as changed.
        /// </summary>
        internal ExcelApplicationScope(Func<WorkbookArguments, WorkbookApplication> createWorkbook)
        {
            _createWorkbook = createWorkbook;

            // Set default argument values
            Visible = true;
            AutoSave = true;
            CreateNewFile = true;
            // Null rather than an empty argument keeps the edit password out of the call unless
            // the user sets it.
            EditPassword = null;

            // Set the body default value
            Body = new ActivityAction<WorkbookApplication>
            {
                Argument = new DelegateInArgument<WorkbookApplication>(WorkbookScopePropertyTag),
                Handler = new Sequence { DisplayName = UiPath_Excel_Activities.Do }
            };
        }

        private readonly Func<WorkbookArguments, WorkbookApplication> _createWorkbook;

        protected override void Execute(NativeActivityContext context)
        {
            // A missing argument counts as zero, meaning no cache period.
            int instancePeriod = InstanceCachePeriod?.Get(context) ?? 0;

            // Check for negative values at runtime.
            if (instancePeriod < 0)
            {
                throw new ExcelException(UiPath_Excel_Activities.NegativeTimeoutExceptionMessage);
            }

            // A string is taken as a label id and wrapped; any other type, or null, gives no
            // label.
            var arg = SensitivityLabel.Get(context);
            IExcelLabelObject excelLabel = arg switch
            {
                IExcelLabelObject labelObject => labelObject,
                string str => new ExcelLabelObject { LabelId = str },
                _ => null
            };
            // try to create or fetch workbook from existing ones
            var workbook = ExistingWorkbook.Get(context) ?? _createWorkbook(new WorkbookArguments()
            {
                Path = WorkbookPath.Get(context),
                Password = Password.Get(context),
                Visible = Visible,
                AutoSave = AutoSave,
                CreateNew = CreateNewFile,
                EditPassword = EditPassword.Get(context),
                ReadOnly = ReadOnly,
                ExcelStartMethod = StartAsProcess ? ExcelStartMethod.Application : ExcelStartMethod.Automation,
                MacroSetting = MacroSetting,
                InstanceCachePeriod = instancePeriod,
                UseInstanceCache = true,
                SensitivityOperation = SensitivityOperation,
                SensitivityLabel = excelLabel,
            });
            _workbookVariable.Set(context, workbook);
            // With no Body the workbook is opened but never closed, and the Workbook output is not
            // set.
            if (Body != null)
            {
                Workbook.Set(context, workbook);
                // Closing is deferred to the callbacks so the workbook outlives every child
                // activity.
                context.ScheduleAction(Body, workbook, OnCompleted, OnFaulted);
            }
        }

        /// <summary>
        /// When the workbook is bound to an output variable the caller owns it and must close it
        /// later.
        /// </summary>
        private void OnCompleted(NativeActivityContext context, ActivityInstance activityInstance)
        {
            // close if there is no Excel instance as output
            if (Workbook?.Expression == null)
            {
                CloseWorkbook(context);
            }
        }

        /// <summary>
        /// The output is set even on fault so a caller that bound it can still reach the workbook.
        /// </summary>
        private void OnFaulted(NativeActivityFaultContext faultContext, Exception exception, ActivityInstance source)
        {
            Workbook.Set(faultContext, _workbookVariable.Get(faultContext));

            // close the workbook before moving on to the workflow-level exception handler
            CloseWorkbook(faultContext);

            // terminate other activities in the container
            faultContext.CancelChildren();
        }

        /// <summary>
        /// Closes only what this scope opened: a passed-in ExistingWorkbook is never disposed, nor
        /// is one handed out through the Workbook output.
        /// </summary>
        private void CloseWorkbook(NativeActivityContext context)
        {
            // do nothing if error happened before the workbook was created (i.e. could not open the file)
            var workbook = _workbookVariable.Get(context);
            if (workbook == null) { return; }

            // only close if the workbook was created new by this scope, and it is not set as output
            if (ExistingWorkbook.Get(context) == null)
            {
                if (Workbook?.Expression == null)
                {
                    workbook.Dispose();
                }
            }
        }
    }
}
