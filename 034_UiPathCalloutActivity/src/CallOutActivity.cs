/*
 * Shows a form-based callout window beside a target element of another application window and
 * waits for it to close. It then writes the user's answers back to workflow arguments. Outside the
 * Studio process, the constructors create a form view and a callout controller on the WPF
 * application dispatcher and pre-render the window off-screen. ExecuteAsync checks the target
 * rectangle and window handle, builds the input and dropdown JSON through the form library, and
 * loads the form on the callout window's dispatcher. It then awaits the controller's close event,
 * and the continuation it returns maps submit, dismiss or timer expiry to output arguments and a
 * telemetry status. Every outcome, failures included, ends with Init, which replaces the view and
 * controller with fresh ones. Helper attribute classes look up property-grid captions in the
 * resource table, and DesignerMetadata attaches the designer and the dictionary editor.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.PropertyEditing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Win32;
using Newtonsoft.Json;
using UiPath.Activities.Contracts;
using UiPath.Callout.CalloutForm;
using UiPath.Callout.CallOutWindow;
using UiPath.Callout.Interface;
using UiPath.Callout.Activity.Properties;
using UiPath.Form.ActivityLibrary;
using UiPath.Form.ActivityLibrary.Interface;
using UiPath.Shared.Activities;
using UiPath.Callout.Activity.Design;
using UiPath.Callout.Activity.Design.Editors;
using UiPath.ContactCenter.Shared;
using UiPath.ContactCenter.Shared.Telemetry;
using TelemetryClient.Contracts;
using TelemetryClient.Contracts.Model;
using Resources = UiPath.Callout.Activity.Properties.UiPath_Callout_Activity;

namespace UiPath.Callout.Activity
{
    [Browsable(true)]
    [LocalizedDescription(nameof(Resources.CalloutDesignerDescription))]
    public class CallOutActivity : AsyncTaskCodeActivity<Task>
    {
        /// <summary>
        /// Constructor that builds its collaborators from factories. Inside the Studio process it
        /// stops after setting properties and the constraint, so no window, controller or form
        /// library exists there.
        /// </summary>
        public CallOutActivity()
        {
            DisplayName = Resources.CalloutActivityDisplayName;
            CalloutFieldsCollection = new Dictionary<string, Argument>();
            GenerateInputFields = true;
            // Validation reports CalloutScopeValidationError unless HasParentName finds an
            // ancestor with this type name.
            Constraints.Add(ActivityConstraints.HasParentName<CallOutActivity>("UiPath.Core.Activities.CalloutScope", Resources.CalloutScopeValidationError));

            if (IsDesignTime())
            {
                return;
            }

            Init();
            _formLibrary = new FormLibrary();
        }

        /// <summary>
        /// Constructor with injected collaborators. The form library and the first controller come
        /// from the caller, while the form view still comes from FormViewFactory. Passing false for
        /// checkParentScope skips the scope constraint.
        /// </summary>
        public CallOutActivity(IFormLibraryForFormActivity formLibrary, ICallOutController callOutController, bool checkParentScope)
        {
            DisplayName = Resources.CalloutActivityDisplayName;
            CalloutFieldsCollection = new Dictionary<string, Argument>();
            GenerateInputFields = true;
            if (checkParentScope)
                Constraints.Add(ActivityConstraints.HasParentName<CallOutActivity>("UiPath.Core.Activities.CalloutScope", Resources.CalloutScopeValidationError));

            if (IsDesignTime())
            {
                return;
            }

            // The view and controller are WPF objects, so they are created on the application
            // dispatcher thread. Without a current Application, both fields stay null.
            System.Windows.Application.Current?.Dispatcher?.Invoke(() =>
            {
                _formView = FormViewFactory.GetFormView();
                _callOutController = callOutController;
                PreRenderCallOutWindow();
            });

            _formLibrary = formLibrary;
        }

        private void PreRenderCallOutWindow() => _callOutController.RenderOffScreen();

        /// <summary>
        /// Replaces both the view and a controller bound to that view with new factory instances,
        /// then pre-renders. ExecuteAsync calls this after every finished, failed or canceled run,
        /// so the next execution always starts from a fresh window rather than the one just closed.
        /// </summary>
        private void Init()
        {
            System.Windows.Application.Current?.Dispatcher?.Invoke(() =>
            {

                _formView = FormViewFactory.GetFormView();
                _callOutController = CalloutControllerFactory.GetCalloutController(_formView);
                PreRenderCallOutWindow();
            });
        }

        [RequiredArgument]
        [LocalizedCategory(nameof(Resources.Format))]
        [LocalizedDisplayName(nameof(Resources.Width))]
        [LocalizedDescription(nameof(Resources.WidthDescription))]
        public InArgument<int> Width { get; set; } = 355;

        [RequiredArgument]
        [LocalizedCategory(nameof(Resources.Format))]
        [LocalizedDisplayName(nameof(Resources.Height))]
        [LocalizedDescription(nameof(Resources.HeightDescription))]
        public InArgument<int> Height { get; set; } = 237;

        [Browsable(false)]
        [LocalizedDescription(nameof(Resources.CalloutSchemaDescription))]
        [LocalizedDisplayName(nameof(Resources.CalloutSchema))]
        [LocalizedCategory(nameof(Resources.Input))]
        public InArgument<string> CalloutSchema { get; set; }

        [Browsable(false)]
        [LocalizedDescription(nameof(Resources.CalloutThemeDescription))]
        [LocalizedDisplayName(nameof(Resources.CalloutTheme))]
        [LocalizedCategory(nameof(Resources.Format))]
        public InArgument<string> CalloutTheme { get; set; }

        [Browsable(false)]
        public InArgument<System.Windows.Media.Color> BackgroundColor { get; set; } = System.Windows.Media.Colors.White;

        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.Timeout))]
        [LocalizedDescription(nameof(Resources.TimeoutDescription))]
        public InArgument<int> TimeoutInSeconds { get; set; } 

        [Browsable(true)]
        [LocalizedCategory(nameof(Resources.DataBinding))]
        [LocalizedDisplayName(nameof(Resources.CalloutFieldsCollection))]
        [LocalizedDescription(nameof(Resources.CalloutFieldsCollectionDescription))]
        public Dictionary<string, Argument> CalloutFieldsCollection { get; set; }

        [Browsable(false)]
        public InArgument<Rectangle> TargetElementPosition { get; set; }

        [Browsable(false)]
        public Task Result { get; set; }

        [Browsable(false)]
        public InArgument<IntPtr> TargetWindowHandle { get; set; }

        [LocalizedCategory(nameof(Resources.DataBinding))]
        [LocalizedDisplayName(nameof(Resources.GenerateInputFields))]
        [LocalizedDescription(nameof(Resources.GenerateInputFieldsDescription))]
        public bool GenerateInputFields { get; set; } 

        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.CalloutFieldsInputData))]
        [LocalizedDescription(nameof(Resources.CalloutFieldsInputDataDescription))]
        public InArgument<string> CalloutFieldsInputData { get; set; }

        [LocalizedCategory(nameof(Resources.Output))]
        [LocalizedDisplayName(nameof(Resources.CalloutFieldsOutputData))]
        [LocalizedDescription(nameof(Resources.CalloutFieldsOutputDataDescription))]
        public OutArgument<string> CalloutFieldsOutputData { get; set; }

        [LocalizedCategory(nameof(Resources.Output))]
        [LocalizedDisplayName(nameof(Resources.SelectedButton))]
        [LocalizedDescription(nameof(Resources.SelectedButtonDescription))]
        public OutArgument<string> SelectedButton { get; set; }

        [LocalizedCategory(nameof(Resources.Output))]
        [LocalizedDisplayName(nameof(Resources.Dismissed))]
        [LocalizedDescription(nameof(Resources.DismissedDescription))]
        public OutArgument<bool> Dismissed { get; set; }

        /// <summary>
        /// These three fields are shared by the constructors, Init and ExecuteAsync. Init swaps the
        /// first two after each run.
        /// </summary>
        private ICallOutController _callOutController;
        private IFormView _formView;
        private IFormLibraryForFormActivity _formLibrary;

        /// <summary>
        /// Reads all arguments first, then validates and shows the form, then awaits the close
        /// event. Outputs can only be written through the activity context passed to the returned
        /// action, which is why results are applied there rather than here.
        /// </summary>
        protected override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var calloutSchema = CalloutSchema.Get(context);
            var width = Width.Get(context);
            var height = Height.Get(context);
            var timeoutInSeconds = TimeoutInSeconds.Get(context);
            string calloutInputData = CalloutFieldsInputData.Get(context);
            string calloutDropDownData = string.Empty;
            var calloutTheme = CalloutTheme.Get(context);
            Rectangle elementPosition = TargetElementPosition.Get(context);
            IntPtr targetWindowHandle = TargetWindowHandle.Get(context);
            // Picks the monitor that holds the target window. Its working area, which excludes the
            // taskbar, is passed to Reposition as the bounds for the callout.
            Rectangle activeScreenWorkArea = Screen.FromHandle(targetWindowHandle).WorkingArea;
            var telemetryOperation = GetTelemetryOperation(context);
            // When no telemetry client is available, operation is null and every
            // SetTelemetryStatus call below becomes a no-op.
            var operation = TelemetryProvider.GetClient(context.GetExtension<IWorkflowRuntime>())?.StartOperation(telemetryOperation);

            // Completed by the controller's CalloutClose event, or canceled through the
            // cancellation token.
            var task = new TaskCompletionSource<CalloutResultHandlerArgs>();

            try
            {
                // Rectangle.IsEmpty is true only when X, Y, Width and Height are all zero, so a
                // zero-size rectangle at (10,10) passes this check. The check runs on the unscaled
                // value.
                if (elementPosition.IsEmpty)
                {
                    ThrowException(operation, telemetryOperation, Resources.ElementPositionEmpty);
                }

                elementPosition = Utils.GetScaledRectangle(elementPosition);

                if (targetWindowHandle == IntPtr.Zero)
                {
                    ThrowException(operation, telemetryOperation, Resources.InvalidTargetWindowHandle);
                }

                // An explicit JSON input wins. Only a null or whitespace value falls back to
                // values read from the bound arguments.
                if (string.IsNullOrWhiteSpace(calloutInputData))
                {
                    calloutInputData = JsonConvert.SerializeObject(_formLibrary.GetInputValuesFromContext(CalloutFieldsCollection, context));
                }

                // Dropdown data is always built from the bound collection, even when the input
                // data was supplied as JSON.
                calloutDropDownData = JsonConvert.SerializeObject(_formLibrary.GetDropDownJsonFromInputCollection(CalloutFieldsCollection, context));

                var formioI18nstrings = _formLibrary.GetFormioDisplayStrings();

                // Runs synchronously on the callout window's thread in a fixed order. The window
                // is parented to the target first, then the form is loaded, then the window is
                // placed relative to the scaled element rectangle, and finally the close timer
                // starts.
                _callOutController.GetWindow().Dispatcher.Invoke(() =>
                {
                    _callOutController.SetParent(targetWindowHandle);
                    var calloutFormToDisplay = new FormViewStyles()
                    {
                        ThemeJson = calloutTheme
                    };

                    _formView.LoadForm(calloutSchema, calloutFormToDisplay, calloutInputData, calloutDropDownData, formioI18nstrings);
                    _callOutController.Reposition(elementPosition, width, height, activeScreenWorkArea);
                    _callOutController.SetCloseTimer(timeoutInSeconds);
                });

                var calloutWindow = _callOutController.GetWindow();
                // The native handle of the WPF window is read on its own dispatcher, because the
                // window object belongs to that thread.
                WindowHelper.PositionWindowChildAboveParent(targetWindowHandle, calloutWindow.Dispatcher.Invoke(() => new WindowInteropHelper(calloutWindow).Handle));

                _callOutController.CalloutClose += (s, a) => task.TrySetResult(a);
                // The result lambda below runs only after this await completes, so
                // task.Task.Result there never blocks. The handler is attached on every run, and
                // a later close for an already completed run is ignored.
                using (cancellationToken.Register(() =>
                {
                    // Canceling the task makes the await throw, so the catch below records a
                    // failure, runs Init and rethrows. The close is posted with BeginInvoke, so
                    // the thread that runs the cancel callback does not wait on the UI thread.
                    task.TrySetCanceled();
                    calloutWindow.Dispatcher.BeginInvoke(new Action(calloutWindow.Close));
                }))
                {
                    await task.Task;
                }
            }
            catch (Exception ex)
            {
                // Covers validation errors, form loading failures and cancellation. The rethrow
                // keeps the original exception and stack trace for the workflow.
                SetTelemetryStatus(operation, telemetryOperation, $"Failed :{ex?.Message}", false);
                Init();
                throw;
            }

            // Completion step with three outcomes. If the timer expired, no output is set. If the
            // user dismissed the callout, only Dismissed is set, to true. If the user submitted,
            // the bound outputs, SelectedButton and CalloutFieldsOutputData are set.
            return (endContext) =>
            {
                try
                {
                    var result = task.Task.Result;

                    // logic to handle when the timmer closes
                    if (result.TimerExpired)
                    {
                        Init();

                        SetTelemetryStatus(operation, telemetryOperation, "TimerExpired");

                        return;
                    }

                    FormResultArgs formResult = result.FormResult;

                    if (formResult.Dismissed)
                    {
                        Dismissed.Set(endContext, true);
                        SetTelemetryStatus(operation, telemetryOperation, "Dismissed");
                        Init();
                        return;
                    }

                    // Writes each bound output argument from the submitted JSON, using the
                    // field-name keys of CalloutFieldsCollection.
                    _formLibrary.SetOutputCollectionFromJson(CalloutFieldsCollection, endContext, formResult.Data.ToString());


                    SelectedButton.Set(endContext, formResult.ButtonClicked);
                    CalloutFieldsOutputData.Set(endContext, formResult.Data);

                    SetTelemetryStatus(operation, telemetryOperation, "Success");

                    Init();
                }
                catch (Exception ex)
                {
                    SetTelemetryStatus(operation, telemetryOperation, $"Failed :{ex?.Message}", false);
                    Init();
                    throw;
                }
            };
        }

        /// <summary>
        /// Records the failure text on the telemetry operation before throwing a plain Exception
        /// with the same message. The catch in ExecuteAsync then runs Init and rethrows it.
        /// </summary>
        private void ThrowException(IOperation telemetry, CustomTelemetryOperation customTelemetryOperation, string exceptionMessage)
        {
            SetTelemetryStatus(telemetry, customTelemetryOperation, $"Failed :{exceptionMessage}", false);
            throw new Exception(exceptionMessage);
        }

        /// <summary>
        /// The status text is stored on the custom operation descriptor, while the success flag
        /// goes on the client operation, which is then disposed. With a null operation nothing is
        /// recorded.
        /// </summary>
        private void SetTelemetryStatus(IOperation telemetry, CustomTelemetryOperation customTelemetryOperation, string status, bool isSuccess = true)
        {
            if (telemetry != null)
            {
                telemetry.Success = isSuccess;
                customTelemetryOperation.Result = status;
                telemetry.Dispose();
            }
        }

        /// <summary>
        /// Identifies the run by the activity's full type name and the assembly name. It adds the
        /// product version read from the assembly file on disk and the workflow instance id.
        /// </summary>
        private CustomTelemetryOperation GetTelemetryOperation(AsyncCodeActivityContext context)
        {
            var assemlby = Assembly.GetExecutingAssembly();
            var compVersion = FileVersionInfo.GetVersionInfo(assemlby.Location).ProductVersion;
            var instanceId = context.WorkflowInstanceId.ToString();
            return new CustomTelemetryOperation(GetType().FullName, assemlby.GetName().Name)
            {
                PackageVersion = compVersion,
                WorkflowInstanceId = instanceId
            };
        }

        /// <summary>
        /// Exact, case-sensitive comparison with the current process name. Any other host process
        /// counts as run time, so the window is created there.
        /// </summary>
        private static bool IsDesignTime()
            => Process.GetCurrentProcess().ProcessName.Equals("UiPath.Studio");
    }

    /// <summary>
    /// Registers through the WF designer metadata store: the custom designer, the
    /// argument-dictionary dialog editor for CalloutFieldsCollection, and the localized display
    /// name.
    /// </summary>
    public class DesignerMetadata  : IRegisterMetadata
    {
        public void Register()
        {
            var customArgumentDictionary = new EditorAttribute(typeof(ArgumentDictionaryEditor), typeof(DialogPropertyValueEditor));

            var builder = new AttributeTableBuilder();
            builder.AddCustomAttributes(typeof(CallOutActivity), new DesignerAttribute(typeof(CalloutActivityDesigner)));
            builder.AddCustomAttributes(typeof(CallOutActivity), nameof(CallOutActivity.CalloutFieldsCollection), customArgumentDictionary);
            builder.AddCustomAttributes(typeof(CallOutActivity), new DisplayNameAttribute(Resources.CalloutActivityDisplayName));
            MetadataStore.AddAttributeTable(builder.CreateTable());
        }
    }

    /// <summary>
    /// The constructor argument is a resource key. When the resource table has no entry, the base
    /// lookup runs, and for a non-standard category it leaves the key itself as the caption.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string category) : base(category) { }

        protected override string GetLocalizedString(string value)
        {
            return Resources.ResourceManager.GetString(value) ?? base.GetLocalizedString(value);
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string displayName) : base(displayName)
        { }

        /// <summary>
        /// DisplayNameValue holds the key passed to the constructor. A missing resource falls back
        /// to that key.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return Resources.ResourceManager.GetString(DisplayNameValue) ?? base.DisplayName;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string displayName) : base(displayName)
        { }

        /// <summary>
        /// DescriptionValue holds the key passed to the constructor, so a missing resource shows
        /// the key as the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Resources.ResourceManager.GetString(DescriptionValue) ?? base.Description;
            }
        }
    }
}
