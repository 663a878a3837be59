/*
 * Starts a form for later use by other activities. Execute reads a JSON file named by its
 * arguments, deserializes it into start options and builds init-only render options from them. It
 * sets the shared client's process id as output. If no other start is in progress, it claims the
 * OutOfProcessSingleton flags and initializes the form on a background STA thread through the form
 * library. The flags are released when that thread finishes, so an Execute during a running start
 * only sets its output. Telemetry wraps the launch.
 */
using System.Activities;
using System.IO;
using System;
using System.Diagnostics;
using UiPath.Form.ActivityLibrary.Interface;
using UiPath.Form.ActivityLibrary;
using ResourcesRoot = UiPath.Form.Activities.Properties.UiPath_Form_Activities;
using Newtonsoft.Json;
using UiPath.Form.ActivityLibrary.Contracts;
using System.Threading;
using System.Collections.Generic;
using UiPath.OutOfProcessUi.Common.Interface;
using UiPath.ContactCenter.Shared.Telemetry;
using TelemetryClient.Contracts;
using UiPath.ContactCenter.Shared.Utilities;
using System.Reflection;
using UiPath.Form.ActivityLibrary.Contracts.FormOptions;

namespace UiPath.Form.Activities
{
    /// <summary>
    /// Represents an activity that starts the form so that it can be used later by the TriggerFormButton or CloseForm activites. Placed here for backwards compatibility
    /// </summary>
    public class StartFormActivity : NativeActivity
    {
        /// <summary>
        /// Performs the form initialization; the default constructor creates a FormLibrary.
        /// </summary>
        private readonly IFormLibraryForFormActivity _formLibrary;

        //required to maintain backwards compatibility, but as TriggerFormButton activity can now be designed to work in interactive more on app bot,
        //the backgroud process thread can over-ride the instance of the OutOfProcessSingleton instance requiring same to be static
        private static IOutOfProcessFormClient _outOfProcessFormClient;
        /// <summary>
        /// Input path for the full Json form schema, required
        /// </summary>
        [RequiredArgument]
        [LocalizedCategory(nameof(ResourcesRoot.CreateFormCategory))]
        [LocalizedDisplayName(nameof(ResourcesRoot.FolderPathDisplayName))]
        [LocalizedDescription(nameof(ResourcesRoot.FolderPath))]
        public InArgument<string> CreateFormActivityFilePath { get; set; }

        /// <summary>
        /// Input name for the full Json form schema, required
        /// </summary>
        [RequiredArgument]
        [LocalizedCategory(nameof(ResourcesRoot.CreateFormCategory))]
        [LocalizedDisplayName(nameof(ResourcesRoot.FormNameDisplayName))]
        [LocalizedDescription(nameof(ResourcesRoot.FormName))]
        public InArgument<string> CreateFormActivityFileName { get; set; }

        /// <summary>
        /// Receives the form host's process id, which TriggerFormButton takes as its input to reach
        /// the form.
        /// </summary>
        [LocalizedCategory(nameof(ResourcesRoot.Output))]
        [LocalizedDisplayName(nameof(ResourcesRoot.FormProcessIdDisplayName))]
        [LocalizedDescription(nameof(ResourcesRoot.FormProcessIdDescription))]
        public OutArgument<int> FormProcessId { get; set; }

        private readonly TelemetryHelper telemetryHelper;
        public StartFormActivity()
        {
            ConLog.Write("StartFormActivity - Ctr - Starts");
            // The library and telemetry helper are created once per activity instance and reused
            // by every Execute.
            _formLibrary = new FormLibrary();
            telemetryHelper = new TelemetryHelper();
            ConLog.Write("StartFormActivity - Ctr - End");
        }

        /// <summary>
        /// Uses the supplied form library in place of a new FormLibrary.
        /// </summary>
        public StartFormActivity(IFormLibraryForFormActivity formLibrary, ActivityAction<Dictionary<string, object>> bodyActivityAction)
        {
            _formLibrary = formLibrary;
        }

        protected override void Execute(NativeActivityContext context)
        {
            ConLog.Write("StartFormActivity - Execute - Start");
            // Reading Instance creates the client on first use, so its process id is known before
            // any form thread runs.
            _outOfProcessFormClient = OutOfProcessSingleton.Instance;


            //telemetry code snippit
            Assembly objExecutingAssemblies = Assembly.GetExecutingAssembly();

            // The version is read from the assembly file on disk, not from assembly attributes.
            FileVersionInfo objVersionInfo = FileVersionInfo.GetVersionInfo(objExecutingAssemblies.Location);

            telemetryHelper.ActivityPackageVersion = objVersionInfo.ProductVersion;
            telemetryHelper.ActivityName = this.GetType().FullName;
            telemetryHelper.ActivityPackage = objExecutingAssemblies.GetName().Name;
            //End Telemetry code snippit 

            StartFormActivityArgs activityArgs;
            try
            {
                var jsonFilePath = CreateFormActivityFilePath.Get(context);
                var jsonFileName = CreateFormActivityFileName.Get(context);
                // The extension is always appended: path C:\forms with name login reads
                // C:\forms\login.json, so the name is given without ".json".
                var defJsonSchema = File.ReadAllText(Path.Combine(jsonFilePath, jsonFileName) + ".json");

                // Settings absent from the JSON stay null in the args and get defaults below.
                activityArgs = JsonConvert.DeserializeObject<StartFormActivityArgs>(defJsonSchema);
            }
            catch (Exception ex)
            {
                Trace.TraceError("StartFormActivity: Exception : failed to read schema : " + ex.Message);
                // Rethrowing keeps the original exception, so a missing or malformed file fails
                // the activity before any form starts.
                throw;
            }

            // The output is set before the form starts, and also when no new form is launched.
            FormProcessId.Set(context, _outOfProcessFormClient.ProcessId);

            // Missing height or width becomes 0 and missing flags become false; IsInitOnly marks
            // this as set-up only, and RunDoBlockFirst is always off here.
            var renderOptions = new FormRenderOptions
            {
                Height = activityArgs.FormHeight.GetValueOrDefault(),
                Width = activityArgs.FormWidth.GetValueOrDefault(),
                IsReadOnly = activityArgs.IsReadOnly ?? false,
                FormName = activityArgs.FormTitle,
                FormTheme = activityArgs.FormTheme,
                LocalCSSFilePath = PathUtilities.GetAbsoluteFilePath(activityArgs.LocalCssPath),
                IsInitOnly = true,
                FormWindowOptions = new FormWindowOptions
                {
                    DisableMaximizeButton = activityArgs.DisableMaximizeButton ?? false,
                    DisableMinimizeButton = activityArgs.DisableMinimizeButton ?? false,
                    StartAsMinimized = activityArgs.StartAsMinimized ?? false,
                    IconPath = activityArgs.IconPath
                },
                ProcessId = _outOfProcessFormClient.ProcessId,
                DisableSanitize = activityArgs.DisableSanitize ?? false,
                RunDoBlockFirst = false
            };

            //start Telemetry
            var telemetryOperation = telemetryHelper.GetTelemetryOperation(context);
            // The client can be null, and then telemetry stays null and nothing is recorded.
            var telemetryClient = telemetryHelper.GetTelemetryClient(context);

            //Checks if telemetry is configured in activity. 
            //If yes, gets operation object between activity start and end.
            IOperation telemetry = telemetryClient?.StartOperation(telemetryOperation);
            //end Telemetry

            try
            {
                // When a start is already in progress nothing is launched, and Execute returns
                // with only the output set.
                if (!OutOfProcessSingleton.isOutOfProcessInUse)
                {
                    OutOfProcessSingleton.isOutOfProcessInUse = true;
                    // Published so other code can see which form is being started while the thread
                    // runs.
                    OutOfProcessSingleton.CreateFormId = activityArgs.CreateFormId;

                    Thread formThread = new Thread(() =>
                    {
                        try
                        {
                            _outOfProcessFormClient = OutOfProcessSingleton.Instance;

                            // Runs on the form thread, so Execute returns without waiting for the
                            // form to finish initializing.
                            _formLibrary.InitializeForm(activityArgs.FormSchema, renderOptions, _outOfProcessFormClient);

                            //complete Telemetry
                            telemetryHelper.SetTelemetryStatus(telemetry: telemetry, operation: telemetryOperation, resultMsg: "Success", success: true, extendedMsg: "", logTelemetry: true);
                        }
                        catch (Exception ex)
                        {
                            // Failures are passed with their exception to the telemetry helper, on
                            // the form thread, not the workflow thread.
                            telemetryHelper.ThrowError(telemetry: telemetry, operation: telemetryOperation, ex: ex, logMessage: "StartFormActivty: ExecuteRealTimeForms: formThread Exception.", logTelemetry: true);
                        }
                        finally
                        {
                            // Cleared on every outcome so the next StartFormActivity can launch a
                            // form.
                            OutOfProcessSingleton.isOutOfProcessInUse = false;
                            OutOfProcessSingleton.CreateFormId = null;
                        }
                    });
                    // Apartment state has to be set before Start; the form is initialized on this
                    // STA thread.
                    formThread.SetApartmentState(ApartmentState.STA);
                    // A background thread does not keep the process alive at exit.
                    formThread.IsBackground = true;

                    formThread.Start();

                    ConLog.Write("StartFormActivity - BG Process - Start");
                }
            }
            finally
            {
                // Disposed as Execute leaves, without waiting for the form thread that reports its
                // status.
                telemetry?.Dispose();
            }
            ConLog.Write("StartFormActivity - Execute - End");
        }
    }
}
