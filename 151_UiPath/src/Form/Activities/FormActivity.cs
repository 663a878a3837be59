/*
 * Runs a form as a workflow activity: it shows a form window, waits for each result, and after
 * each accepted result runs a Do block child before waiting again. Execute resets per-run state
 * and can regenerate the schema from the bound fields. It then either reuses an out-of-process
 * window whose id matches this activity, or renders a new form on a background STA thread. Form
 * events and the render thread push results into one blocking queue, and ReceiveDataFromForm takes
 * from it, sets outputs and decides whether to schedule Body. After Body completes, OnCompleted
 * pushes refreshed field data to the form and schedules a 250 ms delay, then waits for the next
 * result, looping until the form is marked closed.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Reflection;
using System.Diagnostics;
using System.Activities.Presentation.PropertyEditing;
using UiPath.ContactCenter.Shared.Utilities;
using UiPath.Form.ActivityLibrary.Contracts;
using UiPath.Shared.Activities;
using UiPath.Form.Activities.Properties;
using UiPath.Form.ActivityLibrary.Interface;
using UiPath.ContactCenter.Shared.Telemetry;
using System.Activities.Tracking;
using TelemetryClient.Contracts;
using FormOptions = UiPath.Form.ActivityLibrary.Contracts.FormOptions;

namespace UiPath.Form.Activities
{
    /// <summary>
    /// A native activity, so it can schedule its Body and DelayBody children with completion
    /// callbacks and keep looping within one execution.
    /// </summary>
    public class FormActivity : NativeActivity
    {
        #region Arguments

        [LocalizedCategory("Format")]
        [LocalizedDisplayName("FormThemeDisplayName")]
        [Browsable(false)]
        public InArgument<string> FormTheme { get; set; }

        /// <summary>
        /// Resolved to an absolute path by PathUtilities before it reaches the render options.
        /// </summary>
        [LocalizedCategory("Format")]
        [LocalizedDescription("LocalCSSFilePath")]
        [LocalizedDisplayName("LocalCSSFilePathDisplayName")]
        public InArgument<string> LocalCSSFilePath { get; set; }

        [LocalizedDescription("FormHeight")]
        [LocalizedCategory("Format")]
        [LocalizedDisplayName("FormHeightDisplayName")]
        public InArgument<int> FormHeight { get; set; }

        [LocalizedCategory("Format")]
        [LocalizedDisplayName("FormWidthDisplayName")]
        [LocalizedDescription("FormWidth")]
        public InArgument<int> FormWidth { get; set; }

        [LocalizedCategory("Format")]
        [LocalizedDisplayName("IsReadOnlyDisplayName")]
        [LocalizedDescription("IsReadOnly")]
        public bool IsReadOnly { get; set; }

        [LocalizedCategory("Common")]
        [LocalizedDisplayName("FormTitleDisplayName")]
        [LocalizedDescription("FormTitle")]
        public InArgument<string> FormTitle { get; set; }

        /// <summary>
        /// Read to build the input values and drop-down lists sent to the form, and passed to
        /// SetOutputCollectionFromData with each submitted payload; Init sets it to an empty
        /// dictionary.
        /// </summary>
        [LocalizedCategory("DataBinding")]
        [LocalizedDisplayName("FormFieldsCollectionDisplayName")]
        [LocalizedDescription("FormFieldsCollection")]
        [Browsable(true)]
        public Dictionary<string, Argument> FormFieldsCollection { get; set; }

        /// <summary>
        /// When true, which is the default set by Init, Execute replaces FormSchema with the schema
        /// the form library builds from FormFieldsCollection.
        /// </summary>
        [LocalizedCategory("DataBinding")]
        [LocalizedDisplayName("GenerateInputFieldsDisplayName")]
        [LocalizedDescription("GenerateInputFields")]
        public bool GenerateInputFields { get; set; }

        // The limit on the maximum number of columns for generating input fields
        [LocalizedCategory("DataTable")]
        [LocalizedDisplayName("MaxColumnsForSchemaGenerationDisplayName")]
        [LocalizedDescription("MaxColumnsForSchemaGeneration")]
        public InArgument<int> MaxColumnsForSchemaGeneration { get; set; }

        /// <summary>
        /// JSON merged with the values read from FormFieldsCollection each time data is sent to the
        /// form.
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("FormFieldsInputDataDisplayName")]
        [LocalizedDescription("FormFieldsInputData")]
        public InArgument<string> FormFieldsInputData { get; set; }

        /// <summary>
        /// Read on each execution and passed as the starting schema to GetRuntimeSchema, or
        /// straight to RenderForm when input fields are not generated.
        /// </summary>
        [Browsable(false)]
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("FormSchemaDisplayName")]
        public InArgument<string> FormSchema { get; set; }

        #endregion


        #region Output

        /// <summary>
        /// Holds the submission's "data" JSON, or the serialized input values when RunDoBlockFirst
        /// triggers the first run, or an empty string on dismissal.
        /// </summary>
        [LocalizedCategory("Output")]
        [LocalizedDisplayName("FormFieldsOutputDataDisplayName")]
        [LocalizedDescription("FormFieldsOutputData")]
        public OutArgument<string> FormFieldsOutputData { get; set; }

        /// <summary>
        /// Set from the submission's "actionClicked" value, or to empty when the form is dismissed.
        /// </summary>
        [LocalizedCategory("Output")]
        [LocalizedDisplayName("SelectedButtonDisplayName")]
        [LocalizedDescription("SelectedButton")]
        public OutArgument<string> SelectedButton { get; set; }

        /// <summary>
        /// True only when the queue yields a null or empty result; each parsed submission sets it
        /// back to false.
        /// </summary>
        [LocalizedCategory("Output")]
        [LocalizedDisplayName("DismissedDisplayName")]
        [LocalizedDescription("Dismissed")]
        public OutArgument<bool> Dismissed { get; set; }

        #endregion


        #region Common

        [Browsable(false)]
        [LocalizedCategory("Common")]
        [LocalizedDisplayName("RunInIsolatedModeDisplayName")]
        [LocalizedDescription("RunInIsolatedMode")]
        public bool RunInIsolatedMode { get; set; }

        /// <summary>
        /// When set, a sentinel is queued before the form is shown, so Body runs once before any
        /// submission arrives.
        /// </summary>
        [LocalizedCategory("Common")]
        [LocalizedDisplayName("RunDoBlockFirstDisplayName")]
        [LocalizedDescription("RunDoBlockFirst")]
        public bool RunDoBlockFirst { get; set; }

        [LocalizedCategory("FormOptionsCategory")]
        [LocalizedDisplayName("EnableAccessibility")]
        [LocalizedDescription("EnableAccessibilityDescription")]
        public bool EnableAccessibility { get; set; }


        [LocalizedCategory("Common")]
        [LocalizedDescription("TimeoutDescription")]
        [LocalizedDisplayName("Timeout")]
        public InArgument<int> TimeoutInSeconds { get; set; }

        #endregion


        #region Window Options

        [LocalizedCategory("Format")]
        [LocalizedDisplayName("DisableMaximizeButtonDisplayName")]
        [LocalizedDescription("DisableMaximizeButton")]
        public bool DisableMaximizeButton { get; set; }

        [LocalizedCategory("Format")]
        [LocalizedDisplayName("DisableMinimizeButtonDisplayName")]
        [LocalizedDescription("DisableMinimizeButton")]
        public bool DisableMinimizeButton { get; set; }

        [LocalizedCategory("Format")]
        [LocalizedDisplayName("WindowPositionTopDisplayName")]
        [LocalizedDescription("WindowPositionTop")]
        public InArgument<int> WindowPositionTop { get; set; }

        [LocalizedCategory("Format")]
        [LocalizedDisplayName("WindowPositionLeftDisplayName")]
        [LocalizedDescription("WindowPositionLeft")]
        public InArgument<int> WindowPositionLeft { get; set; }

        [LocalizedCategory("Format")]
        [LocalizedDisplayName("StartAsMinimizedDisplayName")]
        [LocalizedDescription("StartAsMinimized")]
        public bool StartAsMinimized { get; set; }

        [LocalizedCategory("DebugCategory")]
        [LocalizedDisplayName("DevToolsDisplayName")]
        [LocalizedDescription("DevToolsDescription")]
        public bool DevTools { get; set; }

        [LocalizedCategory("Format")]
        [LocalizedDisplayName("DisableSanitizeDisplayName")]
        [LocalizedDescription("DisableSanitize")]
        public bool DisableSanitize { get; set; }

        [LocalizedCategory("Format")]
        [LocalizedDisplayName("IconPathDisplayName")]
        [LocalizedDescription("IconPath")]
        public InArgument<string> IconPath { get; set; }

        #endregion

        /// <summary>
        /// Renders the window and raises submit and close events; built by the parameterless
        /// constructor or supplied to the other one.
        /// </summary>
        private readonly IFormLibraryForFormActivity _formLibrary;

        // Real Time Form Starts
        private const string DoBlockActivitiesCount = "ActivitesCountInsideDoBlock";
        /// <summary>
        /// Custom-field keys under which SetTelemetryInfoForDoBlock records the Do block's child
        /// count and names.
        /// </summary>
        private const string DoBlockActivities = "ActivitesInsideDoBlock";




        #region Activities


        /// <summary>
        /// The Do block, scheduled once for every result that ReceiveDataFromForm accepts.
        /// </summary>
        [Browsable(false)]
        public ActivityAction<Dictionary<string, object>> Body { get; set; }

        /// <summary>
        /// Scheduled between Do block runs, so the queue is read again only after the pause.
        /// </summary>
        [Browsable(false)]
        public ActivityAction<Dictionary<string, object>> DelayBody { get; set; }


        #endregion 

        #region StartFormAttributes


        [LocalizedCategory("StartFormCategory")]
        [LocalizedDisplayName("FolderPathDisplayName")]
        [LocalizedDescription("FolderPath")]
        public InArgument<string> CreateFormActivityFilePath { get; set; }


        [LocalizedCategory("StartFormCategory")]
        [LocalizedDisplayName("FormNameDisplayName")]
        [LocalizedDescription("FormName")]
        public InArgument<string> CreateFormActivityFileName { get; set; }


        /// <summary>
        /// A new GUID per activity object; when it equals OutOfProcessSingleton.CreateFormId,
        /// Execute reuses that window instead of rendering a new one.
        /// </summary>
        [Browsable(false)]
        [LocalizedCategory("StartFormCategory")]
        public string CreateFormId { get; set; }

        #endregion


        #region Constructors

        /// <summary>
        /// Lets a caller supply the form library and the Do block; Init still runs, so
        /// FormFieldsCollection, DelayBody and the other defaults are set here as well.
        /// </summary>
        public FormActivity(IFormLibraryForFormActivity formLibrary, ActivityAction<Dictionary<string, object>> bodyActivityAction)
        {
            _formLibrary = formLibrary;
            Body = bodyActivityAction;
            Init();
        }

        public FormActivity()
        {
            ConLog.Write("FormActivity - Ctr - Starts");
            _formLibrary = new UiPath.Form.ActivityLibrary.FormLibrary();
            // DoBlock Starts
            var formDoBlock = new ActivityAction<Dictionary<string, object>>
            {
                Handler = new Sequence
                {
                    DisplayName = Properties.UiPath_Form_Activities.ChildActivityDoBlockDisplayName,
                }
            };
            // An empty Sequence with a localized display name; child activities go inside it.
            Body = formDoBlock;

            // Init does not touch Body, so the Do block set above survives.
            Init();
            ConLog.Write("FormActivity - Ctr - End");
        }

        #endregion constructors

        #region Properties

        /// <summary>
        /// Kept across executions of this activity object; Execute rewrites its version, name and
        /// package fields on each run.
        /// </summary>
        private readonly TelemetryHelper telemetryHelper = new TelemetryHelper();
        #endregion

        #region Protected

        protected override void Execute(NativeActivityContext context)
        {
            ConLog.Init("Executor");
            ConLog.Write("Form Activity - Start");

            // Must come before any event can arrive: it gives the handlers and the render thread a
            // fresh queue and clears the closed flag left by an earlier execution of the same
            // object.
            ReinitFlowVariables();

            var schema = FormSchema.Get(context);
            int maxColumns = MaxColumnsForSchemaGeneration.Get(context);

            // The version and names reported with every telemetry operation come from the running
            // assembly's file metadata.
            var thisAssembly = Assembly.GetExecutingAssembly();
            FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(thisAssembly.Location);
            telemetryHelper.ActivityPackageVersion = myFileVersionInfo.ProductVersion;
            telemetryHelper.ActivityName = GetType().FullName;
            telemetryHelper.ActivityPackage = thisAssembly.GetName().Name;
            var customTelemetryOperation = telemetryHelper.GetTelemetryOperation(context, false);
            // GetTelemetryClient may return null, making telemetry null; using accepts a null
            // resource, and the helper calls receive it unchanged.
            using (var telemetry = telemetryHelper.GetTelemetryClient(context)?.StartOperation(customTelemetryOperation))
            {
                try
                {
                    if (GenerateInputFields)
                    {
                        // The generated schema replaces FormSchema for the rest of this execution
                        // only; the argument itself is not changed.
                        schema = _formLibrary.GetRuntimeSchema(schema, FormFieldsCollection, context, maxColumns);
                    }

                    // Blocks until the first result is taken from the queue, then returns after
                    // scheduling Body or not; the activity stays alive while Body and later delays
                    // are pending.
                    ExecuteRealTimeForms(context, schema, telemetry, customTelemetryOperation);
                    telemetryHelper.SetTelemetryStatus(telemetry, customTelemetryOperation, "Success", true, "", true);

                    return;
                }
                catch (Exception ex)
                {
                    // Failures are reported to telemetry and then rethrown, so the workflow still
                    // sees the original exception.
                    telemetryHelper.ThrowError(telemetry, customTelemetryOperation, ex, "Form Activity Exception", true);
                    throw;
                }
            }
        }
        /// <summary>
        /// In a workflow, these values are being retained defect 110537
        /// Reinit them in Activity execute method
        /// </summary>
        private void ReinitFlowVariables()
        {
            // The handlers read this field on each event, so the new collection replaces the
            // previous run's one for all later calls.
            _isFormClosed = false;
            _submittedJsonData = new BlockingCollection<string>();
        }

        #endregion

        #region Private
        /// <summary>
        /// Used only when a new form is rendered; the reuse branch and OnCompleted pass fresh,
        /// empty options instead.
        /// </summary>
        private FormOptions.FormRenderOptions GetFormRenderingOptionsFromConfig(NativeActivityContext context)
        {
            return new FormOptions.FormRenderOptions()
            {
                Height = FormHeight.Get(context),
                Width = FormWidth.Get(context),
                IsReadOnly = IsReadOnly,
                FormName = FormTitle.Get(context),
                FormTheme = FormTheme.Get(context),
                LocalCSSFilePath = PathUtilities.GetAbsoluteFilePath(LocalCSSFilePath.Get(context), null),
                FormTimeoutInSeconds = TimeoutInSeconds.Get(context) * 1000,
                FormWindowOptions = new FormOptions.FormWindowOptions()
                {
                    DisableMaximizeButton = DisableMaximizeButton,
                    DisableMinimizeButton = DisableMinimizeButton,
                    WindowPositionTop = WindowPositionTop.Get(context),
                    WindowPositionLeft = WindowPositionLeft.Get(context),
                    StartAsMinimized = StartAsMinimized,
                    IconPath = IconPath.Get(context),
                    DevTools = DevTools
                },
                DisableSanitize = DisableSanitize,
                RunDoBlockFirst = RunDoBlockFirst,
                EnableAccessibility = EnableAccessibility,
            };
        }

        #endregion Private

        // Real Time Forms Starts

        private bool _isFormClosed { get; set; }
        /// <summary>
        /// Stored so the previous subscription can be removed before a new one is added.
        /// </summary>
        private EventHandler<string> _formSubmitedHandler;
        private EventHandler<string> _formClosedHandler;
        /// <summary>
        /// One queue shared by the event handlers, the render thread and the workflow thread; each
        /// Take in ReceiveDataFromForm consumes one result.
        /// </summary>
        private BlockingCollection<string> _submittedJsonData = new BlockingCollection<string>();
        /// <summary>
        /// Queued when rendering throws; ReceiveDataFromForm then ends the activity without running
        /// Body.
        /// </summary>
        private const string FormExceptionAsData = "EXCEPTION";
        /// <summary>
        /// Queued when RunDoBlockFirst is set; it makes the first take run Body without reading a
        /// submission.
        /// </summary>
        private const string RunDoBlockFirstAsData = "RunDoBlockFirst";
        /// <summary>
        /// Initialize the default values
        /// </summary>
        private void Init()
        {
            // A fresh id for every constructed activity object, compared later against the
            // out-of-process window's id.
            CreateFormId = Guid.NewGuid().ToString();

            FormFieldsCollection = new Dictionary<string, Argument>();
            GenerateInputFields = true;
            RunInIsolatedMode = true;
            // The int converts implicitly to an InArgument<int> holding a constant.
            MaxColumnsForSchemaGeneration = 6;

            DelayBody = new ActivityAction<Dictionary<string, object>>
            {
                Handler = new Delay
                {
                    Duration = new TimeSpan(0, 0, 0, 0, 250)
                }
            };
        }
        private void ExecuteRealTimeForms(NativeActivityContext context, string schema, IOperation telemetry, CustomTelemetryOperation customTelemetryOperation)
        {
            // Removing the stored handler first means a second execution of the same object leaves
            // one handler per event instead of two, which would queue each result twice.
            _formLibrary.OnFormSubmited -= _formSubmitedHandler;
            _formLibrary.OnFormSubmited += _formSubmitedHandler = new EventHandler<string>((sender, e) =>
            {
                ConLog.Write("Form Activity - Received OnFormSubmited inside ");
                _submittedJsonData.Add(e);
            });

            _formLibrary.OnFormClosed -= _formClosedHandler;
            // A close marks the form closed and queues its payload: an empty payload later reads
            // as dismissal, while a non-empty one gives Body one last run.
            _formLibrary.OnFormClosed += _formClosedHandler = new EventHandler<string>((sender, e) =>
            {
                _isFormClosed = true;
                _submittedJsonData.Add(e);
            });
            // Recorded before the form appears, so the operation carries the Do block contents
            // whatever the outcome.
            SetTelemetryInfoForDoBlock(customTelemetryOperation);

            if (OutOfProcessSingleton.CreateFormId == CreateFormId)
            {
                // These options are not read from the activity's properties; GetFormDataToBeSent
                // only fills in the drop-down list.
                FormOptions.FormRenderOptions renderOptions = new FormOptions.FormRenderOptions();
                renderOptions.hasChildActivities = true;
                _formLibrary.SetOutOfProcessClient(OutOfProcessSingleton.Instance);
                _formLibrary.ShowWindow();
                var collectionJson = GetFormDataToBeSent(context, renderOptions);
                // The drop-down list built just above is passed as a dictionary, together with the
                // RunDoBlockFirst flag.
                _formLibrary.UpdateFormData(collectionJson, (Dictionary<string, object>)renderOptions.FormDropDownList, renderOptions.FormDropDownParentList, RunDoBlockFirst);
                if (RunDoBlockFirst)
                {
                    _submittedJsonData.Add(RunDoBlockFirstAsData);
                    // Body first sees the serialized merged input values, for example
                    // {"name":"x"}, before any submission exists.
                    FormFieldsOutputData.Set(context, JsonConvert.SerializeObject(collectionJson));
                }
            }
            else
            {
                FormOptions.FormRenderOptions renderOptions = GetFormRenderingOptionsFromConfig(context);
                renderOptions.hasChildActivities = true;
                var collectionJson = GetFormDataToBeSent(context, renderOptions);
                if (RunDoBlockFirst)
                {
                    _submittedJsonData.Add(RunDoBlockFirstAsData);
                    FormFieldsOutputData.Set(context, JsonConvert.SerializeObject(collectionJson));
                }

                // RenderForm blocks until the window returns a result, so it runs on its own
                // thread while the workflow thread waits on the queue.
                var formThread = new Thread(() =>
                {
                    try
                    {
                        ConLog.Write("Form Activity - BG Thread Started ");
                        _submittedJsonData.Add(_formLibrary.RenderForm(schema, collectionJson, renderOptions));
                        // Set after the result is queued, so OnCompleted stops the loop once this
                        // result's Body run finishes.
                        _isFormClosed = true;
                        ConLog.Write("Form Activity - BG Thread Closed ");
                    }
                    catch (Exception exception)
                    {
                        // The flag and the sentinel release the waiting Take even though rendering
                        // failed.
                        _isFormClosed = true;
                        _submittedJsonData.Add(FormExceptionAsData);
                        telemetryHelper.ThrowError(telemetry, customTelemetryOperation, exception, "FormActivty: " + nameof(ExecuteRealTimeForms) + ": formThread Exception ", true);
                    }
                });
                // Windows UI needs a single-threaded apartment thread to host the form.
                formThread.SetApartmentState(ApartmentState.STA);
                // A background thread does not keep the process alive if the form is still open.
                formThread.IsBackground = true;
                formThread.Start();

                //Give background thread some time to start
                Thread.Sleep(250);
            }

            // Both branches end here and block on the queue for the first result.
            InvokeChildActivities(context);
        }
        /// <summary>
        /// Fills renderOptions.FormDropDownList as a side effect and returns the input values
        /// merged with FormFieldsInputData.
        /// </summary>
        private Dictionary<string, object> GetFormDataToBeSent(NativeActivityContext context, FormOptions.FormRenderOptions renderOptions)
        {
            var jsonData = FormFieldsInputData.Get(context);
            // Get input values
            var valueCollection = _formLibrary.GetInputValuesFromContext(FormFieldsCollection, context);

            // GetDropDownJsonFromInputCollection should invoke before MergeCollectionJsonWithDataJson

            renderOptions.FormDropDownList = _formLibrary.GetDropDownJsonFromInputCollection(FormFieldsCollection, context);
            // renderOptions is passed so the merge can use the drop-down list set just before.
            valueCollection = _formLibrary.MergeCollectionJsonWithDataJson(valueCollection, jsonData, renderOptions);
            return valueCollection;
        }

        private void SetTelemetryInfoForDoBlock(CustomTelemetryOperation customTelemetryOperation)
        {
            // GetActivities lists the handler's direct children; a Do block holding Assign and If
            // gives count "2" and names "Assign,If", while a null Body gives a null count and
            // empty names.
            var doBlockActivities = Body?.Handler == null ? null : WorkflowInspectionServices.GetActivities(Body.Handler)?.ToList();
            string[] doBlockActivityNames = doBlockActivities?.Select(x => x.DisplayName)?.ToArray() ?? new string[0];
            customTelemetryOperation.RealtimeForms = true;
            customTelemetryOperation.CustomFields = new Dictionary<string, string>()
                {
                    {DoBlockActivitiesCount, doBlockActivities?.Count.ToString()},
                    {DoBlockActivities, string.Join(",", doBlockActivityNames)}
                };

        }

        /// <summary>
        /// Called once from ExecuteRealTimeForms and again after every delay; each call consumes
        /// one queued result.
        /// </summary>
        private void InvokeChildActivities(NativeActivityContext context)
        {
            if (ReceiveDataFromForm(context))
            {
                // OnCompleted continues the loop; OnFaulted only traces.
                context.ScheduleAction(Body, null, OnCompleted, OnFaulted);
            }
            else
            {
                ConLog.Write("Form Activity - End");
            }

            // Logs are exported on every call, so once per loop round.
            ConLog.ExportLogs();
        }
        /// <summary>
        /// Expects a payload like {"data":{...},"actionClicked":"Submit"}; any failure, such as a
        /// missing key, is only traced, and outputs set before it stay set.
        /// </summary>
        private void SetOutputVariables(NativeActivityContext context, JObject submittedDataObject)
        {
            try
            {
                var outputToken = submittedDataObject["data"];
                FormFieldsOutputData.Set(context, outputToken.ToString());
                SelectedButton.Set(context, submittedDataObject["actionClicked"].ToString());
                Dismissed.Set(context, false);
                // The "data" object is turned into a dictionary and written back through the bound
                // field arguments.
                _formLibrary.SetOutputCollectionFromData(FormFieldsCollection, context, outputToken.ToObject<Dictionary<string, object>>());
            }
            catch (Exception e)
            {
                Trace.TraceError("failed to get submitted data with " + e.Message);
            }
        }
        /// <summary>
        /// Returns True if the outcome of the form is valid and needs further processing
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        private bool ReceiveDataFromForm(NativeActivityContext context)
        {
            ConLog.Write("Form Activity -InvokeChildActivities Waiting for Form Submission");

            // Blocks the workflow thread until a handler or the render thread queues a result.
            var submit = _submittedJsonData.Take();

            ConLog.Write("Form Activity -InvokeChildActivities Data Received");

            // A null or empty result means dismissal: all three outputs are reset and Body is not
            // run.
            if (string.IsNullOrEmpty(submit))
            {
                Dismissed.Set(context, true);
                SelectedButton.Set(context, string.Empty);
                FormFieldsOutputData.Set(context, string.Empty);
                return false;
            }

            switch (submit)
            {
                // Outputs are left unchanged and the loop ends.
                case FormExceptionAsData:
                    return false;
                case RunDoBlockFirstAsData:
                    return true;
                default:
                    // Any other text must be a JSON object; JObject.Parse throws otherwise, and
                    // that exception leaves this method.
                    var data = JObject.Parse(submit);
                    SetOutputVariables(context, data);
                    return true;
            }
        }

        /// <summary>
        /// It does not call HandleFault on faultContext, so the fault still propagates to the
        /// parent after being traced.
        /// </summary>
        private void OnFaulted(NativeActivityFaultContext faultContext, Exception ex, ActivityInstance propagatedFrom)
        {
            Trace.TraceError($"FormActivty:{nameof(InvokeChildActivities)} OnFaulted Exception : " + ex.Message +
                    $", HResult: {ex.HResult}, StackTrace: {ex.StackTrace}");
        }
        private void OnWaitTimeCompleted(NativeActivityContext context, ActivityInstance completedInstance)
        {
            // After the pause, wait for the next result and possibly run Body again.
            InvokeChildActivities(context);
        }
        // end Real Time

        /// <summary>
        /// Completion callback called after the Do block finishes
        /// </summary>
        /// <param name="context"></param>
        /// <param name="completedInstance"></param>
        private void OnCompleted(NativeActivityContext context, ActivityInstance completedInstance)
        {
            ConLog.Write("Form Activity - Before DO Block Execution Ends");

            // Once closed, whether by the render thread, a close event or an exception, the run
            // that just finished was the last, so no delay is scheduled and the activity
            // completes.
            if (_isFormClosed)
            {
                ConLog.Write("Form Activity - Last Do Block has run successfully");
                return;
            }

            // Fresh options carry only the drop-down lists; false is passed where the reuse branch
            // passed RunDoBlockFirst.
            FormOptions.FormRenderOptions renderOptions = new FormOptions.FormRenderOptions();
            var collectionJson = GetFormDataToBeSent(context, renderOptions);
            ConLog.Write("Form Activity - UpdateFormData 1 - starts");
            // Values that Body changed are read back from the bound arguments and pushed to the
            // open form.
            _formLibrary.UpdateFormData(collectionJson, (Dictionary<string, object>)renderOptions.FormDropDownList, renderOptions.FormDropDownParentList, false);
            //Schedule the Delay Activity that contains an Action
            context.ScheduleAction(DelayBody, null, OnWaitTimeCompleted, OnFaulted);
        }
    }
}
