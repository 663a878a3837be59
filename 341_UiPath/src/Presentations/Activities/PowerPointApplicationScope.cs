/*
 * Workflow scope activity that opens a PowerPoint presentation file, runs its Body with a handle
 * to it, and releases the handle when Body ends. CacheMetadata registers the per-execution handle
 * variable. It adds design-time errors for bad paths and a missing sensitivity label, and a
 * warning for creating a file at a non-local path. Execute resolves the path and optional
 * template, logs an audit entry, builds PresentationArguments, opens the presentation through a
 * PresentationQuickHandle, exposes it as a context property and schedules Body. OnCompleted,
 * OnFaulted and the catch in Execute dispose the handle, clear the variable and close out the
 * telemetry operation started in Execute.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.Activities.Validation;
using System.Collections.Generic;
using System.ComponentModel;

using UiPath.Presentations;
using UiPath.Presentations.Activities.Services;
using UiPath.Presentations.Extensions;
using UiPath.Presentations.Helpers;
using UiPath.Shared.Activities;
using Resources = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities;

// ReSharper disable once CheckNamespace
namespace UiPath.Presentations.Activities
{
    // ReSharper disable once RedundantExtendsListEntry
    [MetadataInfo(Key = "UIAutomationHost")]
    [MetadataInfo(Key = "UIAutomationProcessNames", Value = "powerpnt.exe")]
    public class PowerPointApplicationScope : NativeActivity
    {
        /// <summary>
        /// Name of the delegate argument that Body passes the handle through; it is set in the
        /// constructor.
        /// </summary>
        public static readonly string DefaultVariableName = "PowerPoint";
        /// <summary>
        /// Field key and activity name that LogAuditInfo attaches to each audit entry.
        /// </summary>
        private const string AuditFileFieldName = "presentationFile";
        private const string AuditActivityName = "Use Presentation File";
        /// <summary>
        /// Per-execution implementation variable holding the open handle between Execute and the
        /// completion or fault callback; it is reset to null after disposal.
        /// </summary>
        private readonly Variable<PresentationQuickHandle> _presentationQuickHandleVariable = new Variable<PresentationQuickHandle>();

        /// <summary>
        /// Internal only; it is copied into PresentationArguments unchanged.
        /// </summary>
        internal bool UseExternalInstanceManagement { get; set; } = false;

        /// <summary>
        /// Created at the start of every Execute. The catch, OnCompleted and OnFaulted read it, and
        /// their null-conditional calls tolerate it being unset.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal ITelemetryOperationWrapper TelemetryOperation { get; private set; }

        [LocalizedCategory("File")]
        [LocalizedDisplayName(nameof(Resources.PowerPointApplicationScope_PresentationPathDisplayName))]
        [LocalizedDescription(nameof(Resources.PowerPointApplicationScope_PresentationPathDescription))]
        [RequiredArgument]
        public InArgument<string> PresentationPath { get; set; }

        /// <summary>
        /// Password and EditPassword are optional; they are read at run time and may be null.
        /// </summary>
        [LocalizedCategory("File")]
        [LocalizedDisplayName(nameof(Resources.PowerPointApplicationScope_PasswordDisplayName))]
        [LocalizedDescription(nameof(Resources.PowerPointApplicationScope_PasswordDescription))]
        public InArgument<string> Password { get; set; }

        [LocalizedCategory("File")]
        [LocalizedDisplayName(nameof(Resources.PowerPointApplicationScope_EditPasswordDisplayName))]
        [LocalizedDescription(nameof(Resources.PowerPointApplicationScope_EditPasswordDescription))]
        [DefaultValue(null)]
        public InArgument<string> EditPassword { get; set; }

        /// <summary>
        /// The DefaultValue attribute only informs the designer. The true value is actually set in
        /// the constructor, as it is for AutoSave and CreateIfNotExists.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.PowerPointApplicationScope_VisibleDisplayName))]
        [LocalizedDescription(nameof(Resources.PowerPointApplicationScope_VisibleDescription))]
        [DefaultValue(true)]
        [Browsable(false)]
        public bool Visible { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.PowerPointApplicationScope_CreateNewFileDisplayName))]
        [LocalizedDescription(nameof(Resources.PowerPointApplicationScope_CreateNewFileDescription))]
        [DefaultValue(true)]
        public bool CreateIfNotExists { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.PowerPointApplicationScope_AutoSaveDisplayName))]
        [LocalizedDescription(nameof(Resources.PowerPointApplicationScope_AutoSaveDescription))]
        [DefaultValue(true)]
        public bool AutoSave { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.PowerPointApplicationScope_ReadOnlyDisplayName))]
        [LocalizedDescription(nameof(Resources.PowerPointApplicationScope_ReadOnlyDescription))]
        [DefaultValue(false)]
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Gates both the design-time path check and the run-time resolution of TemplatePath; when
        /// false, the template path is null.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.PowerPointApplicationScope_UseTemplateFile))]
        [LocalizedDescription(nameof(Resources.PowerPointApplicationScope_UseTemplateFileDescription))]
        [DefaultValue(false)]
        [Browsable(false)]
        public bool UseThemeFile { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.PowerPointApplicationScope_SlideMasterTemplatePathDisplayName))]
        [LocalizedDescription(nameof(Resources.PowerPointApplicationScope_TemplatePathDescription))]
        [Browsable(false)]
        [DefaultValue(null)]
        [MetadataInfo(Key = "ShowOnlyClear")]
        public InArgument<string> TemplatePath { get; set; }

        /// <summary>
        /// Apply requires SensitivityLabel to be bound, as checked in CacheMetadata.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.PowerPointApplicationScope_SensitivityOperationDisplayName))]
        [LocalizedDescription(nameof(Resources.PowerPointApplicationScope_SensitivityOperationDescription))]
        public PptLabelOperation SensitivityOperation { get; set; }

        /// <summary>
        /// Typed as object: an IPptLabelObject is used as is, a string is wrapped as a label id,
        /// and anything else, including null, becomes null.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.PowerPointApplicationScope_SensitivityLabelDisplayName))]
        [LocalizedDescription(nameof(Resources.PowerPointApplicationScope_SensitivityLabelDescription))]
        public InArgument<object> SensitivityLabel { get; set; }

        [Browsable(false)]
        public ActivityAction<IPresentationQuickHandle> Body { get; set; }

        /// <summary>
        /// Sets the real defaults behind the DefaultValue attributes. It also gives Body an empty
        /// Sequence named from Resources.Do, with its argument named DefaultVariableName.
        /// </summary>
        public PowerPointApplicationScope()
        {
            Visible = true;
            AutoSave = true;
            CreateIfNotExists = true;
            Body = new ActivityAction<IPresentationQuickHandle>
            {
                Argument = new DelegateInArgument<IPresentationQuickHandle>(DefaultVariableName),
                Handler = new Sequence { DisplayName = Resources.Do }
            };
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Registering the variable here is what lets Execute and the callbacks Get and Set it
            // per execution.
            metadata.AddImplementationVariable(_presentationQuickHandleVariable);

            PresentationPath.AddPathValidationErrorIfNeeded(metadata.AddValidationError, Resources.InvalidCharactersInPath_Exception);

            if (UseThemeFile)
            {
                TemplatePath.AddPathValidationErrorIfNeeded(metadata.AddValidationError, Resources.InvalidCharactersInPath_Exception);
            }

            // Any exception raised while evaluating the path in IsLocalPath is turned into an
            // invalid-path error rather than failing metadata caching.
            try
            {
                if (CreateIfNotExists && !IsLocalPath())
                {
                    // The second argument marks this as a warning, so creating a file at a
                    // non-local path does not block the workflow.
                    metadata.AddValidationError(new ValidationError(Resources.CreateNewNotSupportedWithURLs, true));
                }
            }
            catch
            {
                metadata.AddValidationError(new ValidationError(Resources.InvalidCharactersInPath_Exception));
            }

            if (SensitivityOperation is PptLabelOperation.Apply)
            {
                if (SensitivityLabel?.Expression == null)
                {
                    metadata.AddValidationError(Resources.ValidationError_SensitivityLabelIsRequired);
                }
            }
        }

        protected override void Execute(NativeActivityContext context)
        {
            // Created before any path work, so failures during path resolution are reported
            // through the catch below.
            TelemetryOperation = Shared.Telemetry.Services.RuntimeTelemetryService.CreateExecutionOperation(this, context, null);

            try
            {
                var presentationPath = GetPresentationPath(context);

                string absoluteTemplatePath = null;
                if (UseThemeFile)
                {
                    absoluteTemplatePath = TemplatePath.GetValidAbsolutePath(
                        context,
                        Resources.InvalidCharactersInPath_Exception,
                        Resources.FolderDoesNotExist,
                        Resources.InvalidCharactersInPath_Exception,
                        allowEmpty: false);
                }

                // Logged once the paths are resolved, before the Body check, so it runs even when
                // there is no Body.
                LogAuditInfo(context, presentationPath);

                // With no Body, nothing is opened or scheduled.
                if (Body != null)
                {
                    var sensitivityLabel = SensitivityLabel.Get(context) switch
                    {
                        IPptLabelObject labelObject => labelObject,
                        string labelId => new PptLabelObject { LabelId = labelId },
                        _ => null,
                    };

                    var presentationArguments = new PresentationArguments
                    {
                        Path = presentationPath,
                        Password = Password.Get(context),
                        Visible = Visible,
                        AutoSave = AutoSave,
                        CreateIfNotExists = CreateIfNotExists,
                        SlideMasterTemplatePath = absoluteTemplatePath,
                        UseThemeFile = UseThemeFile,
                        EditPassword = EditPassword.Get(context),
                        ReadOnly = ReadOnly,
                        UseExternalInstanceManagement = UseExternalInstanceManagement,
                        SensitivityOperation = SensitivityOperation,
                        SensitivityLabel = sensitivityLabel
                    };

                    // The runtime extension is optional; without it, no logging service is
                    // attached.
                    var runtime = context.GetExtension<UiPath.Activities.Contracts.IWorkflowRuntime>();
                    if (runtime is not null)
                    {
                        presentationArguments.LoggingService = new RuntimeLoggingService(runtime, context.WorkflowInstanceId);
                    }

                    // A new handle is created for each execution and kept in an implementation
                    // variable, so each execution has its own handle.
                    var presentationQuickHandle = new PresentationQuickHandle();
                    // Stored before opening, so the catch can dispose the handle if
                    // InitializePresentation or OpenPresentation throws.
                    _presentationQuickHandleVariable.Set(context, presentationQuickHandle);
                    presentationQuickHandle.InitializePresentation(
                        new PresentationApplicationFactory(
                            presentationArguments,
                            PowerPointRefCountInstanceManager.InstanceManager));

                    presentationQuickHandle.OpenPresentation();

                    // Registered under this name so activities running inside Body can find the
                    // handle as a UI automation provider.
                    context.Properties.Add("IRuntimeUiAutomationProvider", presentationQuickHandle);

                    // Body gets the handle as its argument. Completion goes to OnCompleted and a
                    // fault in Body goes to OnFaulted.
                    context.ScheduleAction<IPresentationQuickHandle>(Body, presentationQuickHandle, OnCompleted, OnFaulted);
                }
            }
            catch (Exception e)
            {
                // If the failure came before the handle was stored, Get returns null and disposal
                // is skipped. The exception is rethrown after cleanup.
                TelemetryOperation?.SendWithException(e);
                _presentationQuickHandleVariable.Get(context)?.Dispose();
                _presentationQuickHandleVariable.Set(context, null);
                throw;
            }
        }

        /// <summary>
        /// Extracts a normalized presentation path from the context
        /// </summary>
        /// <param name="context">The activity context</param>
        /// <returns>The normalized presentation path</returns>
        private string GetPresentationPath(NativeActivityContext context)
        {
            // The empty-path message includes this activity's DisplayName.
            string emptyPathErrorMessage = string.Format(Resources.PresentationPathPathEmptyException, DisplayName);
            string path = PresentationPath.GetNotNullOrEmptyOrThrow(context, emptyPathErrorMessage);

            // Both resolvers are passed as lambdas, so neither runs unless GetValidPath invokes
            // it. One builds an absolute local path, erroring on a missing folder or bad
            // characters; the other sanitizes a SharePoint URL.
            return path.GetValidPath(
                getAbsolutePath: () => PresentationPath.GetValidAbsolutePath(
                                    context,
                                    emptyPathErrorMessage,
                                    Resources.FolderDoesNotExist,
                                    Resources.InvalidCharactersInPath_Exception,
                                    allowEmpty: false),
                resolveSharepointUrl: () => path.SanitizePowerPointSharePointUrl() );
        }

        private void OnCompleted(NativeActivityContext context, ActivityInstance activityInstance)
        {
            try
            {
                // Disposal before telemetry; if it throws, the failure is sent instead of success
                // and is rethrown.
                var presentationQuickHandle = _presentationQuickHandleVariable.Get(context);
                // Cleared before Dispose, so a throwing Dispose does not leave a stale handle in
                // the variable.
                _presentationQuickHandleVariable.Set(context, null);
                presentationQuickHandle?.Dispose();
                TelemetryOperation?.Send();
            }
            catch (Exception e)
            {
                TelemetryOperation?.SendWithException(e);
                throw;
            }
        }

        /// <summary>
        /// Sends the failure first, then cancels any remaining children and releases the handle.
        /// HandleFault is not called, so the fault keeps propagating.
        /// </summary>
        private void OnFaulted(NativeActivityFaultContext faultContext, Exception exception, ActivityInstance source)
        {
            TelemetryOperation?.SendWithException(exception);

            faultContext.CancelChildren();
            _presentationQuickHandleVariable.Get(faultContext)?.Dispose();
            _presentationQuickHandleVariable.Set(faultContext, null);
        }

        /// <summary>
        /// Any exception from formatting or logging is only traced, so an audit failure never stops
        /// the scope. The parameter workbookPath holds the presentation path.
        /// </summary>
        private void LogAuditInfo(NativeActivityContext context, string workbookPath)
        {
            try
            {
                string message = string.Format(Resources.PresentationScope_AuditMessage, workbookPath);
                MessageLogAudit.Log(
                    context,
                    AuditActivityName,
                    message,
                    new Dictionary<string, object>
                    {
                        { AuditFileFieldName, workbookPath }
                    });
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.ToString());
            }
        }

        internal bool IsLocalPath()
        {
            // Returns true if the PowerPointPath is not provided or it's a local path
            var pptPath = PresentationPath?.GetInArgumentValue();
            // A null value counts as local, so in that case CacheMetadata adds no warning for
            // CreateIfNotExists.
            return pptPath == null || pptPath.IsLocalPowerPointFile();
        }
    }
}
