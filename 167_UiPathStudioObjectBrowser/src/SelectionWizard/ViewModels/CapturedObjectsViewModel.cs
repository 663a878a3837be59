/*
 * View model behind the object recorder window. It keeps a tree of captured apps, screens and
 * elements, and talks to the recorder host only through events: start, stop and pause recording,
 * clear selection, adding a screen, and closing. Captured nodes come in through AddApp, AddScreen
 * and AddElement, are attached under the app or screen worked out from the current tree selection,
 * and set HasUnsavedChanges. OnSave checks every node, awaits the Saving handler and then closes
 * with true. RecorderWindow must be assigned before OnLoaded, OnSave or the settings methods run,
 * because they use it directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.ObjectBrowser.SelectionWizard.ViewModels
{
    public class CapturedObjectsViewModel : NotifyPropertyChangedImpl, ICapturedObjectsViewModel
    {
        public const string DefaultNewApplicationName = "New application";

        /// <summary>
        /// The bool argument is true only when the active screen differs, by reference, from the
        /// one seen at the previous selection change.
        /// </summary>
        public event EventHandler<bool> SelectionChanged;
        public event EventHandler ClearSelection;
        public event EventHandler StartRecording;
        public event EventHandler StopRecording;
        public event EventHandler<TimeSpan> PauseRecording;
        public event EventHandler AddingNewScreen;
        public event EventHandler<bool> Closed;
        public event EventHandler<bool> ConfirmEveryStepChanged;
        public event EventHandler<bool> AutoApplyChangesChanged;
        public event EventHandler EnterKeyPressed;

        public ICommandBase ToggleRecordingCommand { get; }
        public ICommandBase SaveCommand { get; }
        public ICommandBase AddAppCommand { get; }
        public ICommandBase AddScreenCommand { get; }

        public Window RecorderWindow { get; set; }
        public IntPtr StudioWindow { get; set; }

        public UserControl DetailsControl { get; set; }

        /// <summary>
        /// Null when nothing is selected in the tree; the add-app and add-screen commands depend on
        /// this.
        /// </summary>
        public CapturedObjectNode SelectedNode => ObjectTree.SelectedItem?.Model;

        /// <summary>
        /// Recomputed from the tree selection on every read; no value is cached.
        /// </summary>
        public CapturedObjectNode ActiveScreen => CalculateActiveScreen();

        public DrawingImage RecordingButtonIcon => _resourceIconsService.GetDrawingImageFromKey(IsRecording ? "RecorderStopIcon" : "RecorderStartIcon");

        public string RecordingButtonTooltip => IsRecording ? Resources.Recorder_StopRecording_Tooltip : Resources.Recorder_StartRecording_Tooltip;

        public bool HasUnsavedChanges { get; set; }

        /// <summary>
        /// Walks every node in the tree on each read and is true as soon as one node reports
        /// IsValid false.
        /// </summary>
        public bool HasValidationErrors => ObjectTree.GetAllNodes().Any(node => !node.Model.IsValid);

        /// <summary>
        /// The setter stores the value without comparing it and notifies only the icon and tooltip
        /// that depend on it, not IsRecording itself.
        /// </summary>
        public bool IsRecording
        {
            get => _isRecording;
            set
            {
                _isRecording = value;
                OnPropertyChanged(nameof(RecordingButtonIcon));
                OnPropertyChanged(nameof(RecordingButtonTooltip));
            }
        }

        /// <summary>
        /// AutoApplyChangesChanged is raised on every assignment, even when SetIfChanged finds the
        /// value unchanged; ConfirmEveryStep below does the same.
        /// </summary>
        public bool AutoApplyChanges
        {
            get => _autoApplyChanges;
            set
            {
                SetIfChanged(value, ref _autoApplyChanges);
                AutoApplyChangesChanged?.Invoke(this, value);
            }
        }

        public bool ConfirmEveryStep
        {
            get => _confirmEveryStep;
            set
            {
                SetIfChanged(value, ref _confirmEveryStep);
                ConfirmEveryStepChanged?.Invoke(this, value);
            }
        }

        public delegate ICapturedObjectsViewModel Factory();

        /// <summary>
        /// OnSave awaits Saving.Invoke(); with several subscribers, a multicast Func returns only
        /// the last handler's task, so only that task is awaited.
        /// </summary>
        public event
            Func<Task> Saving;

        private bool _autoApplyChanges;
        private bool _confirmEveryStep;
        private CapturedObjectNode _lastActiveScreen;
        private bool _isRecording;
        private readonly TimeSpan PauseForNavigationDuration = TimeSpan.FromSeconds(5);
        private readonly IObjectBrowserWorkflowService _browserService;
        private readonly IResourceIconsService _resourceIconsService;

        public readonly ISettingsServiceWrapper _settingsServiceWrapper;

        public CapturedObjectsViewModel(CapturedObjectsTreeModel.Factory objectTree,
            ICommandFactory commandFactory,
            IObjectBrowserWorkflowService browserService,
            IResourceIconsService resourceIconsService,
            ISettingsServiceWrapper settingsServiceWrapper)
        {
            // Taken once at construction; Process.MainWindowHandle is IntPtr.Zero if the process
            // has no main window at that moment.
            StudioWindow = Process.GetCurrentProcess().MainWindowHandle;

            ObjectTree = objectTree();
            ObjectTree.SelectedItemChanged += ObjectTree_SelectedItemChanged;
            ObjectTree.Parent = this;

            SaveCommand = commandFactory.CreateTaskCommand(OnSave);
            ToggleRecordingCommand = commandFactory.CreateCommand(OnToggleRecording);
            // Only one of the two add commands is enabled at a time: add app with no selection,
            // add screen with a selection; both are re-evaluated whenever the tree selection
            // changes.
            AddAppCommand = commandFactory.CreateCommand(AddNewApp, () => SelectedNode == null);
            AddScreenCommand = commandFactory.CreateCommand(AddNewScreen, () => SelectedNode != null);

            _browserService = browserService;
            _resourceIconsService = resourceIconsService;
            _settingsServiceWrapper = settingsServiceWrapper;

            // Both options start as true; LoadRecorderSettings later overrides them only when
            // stored values exist.
            ConfirmEveryStep = true;
            AutoApplyChanges = true;
        }

        private void ObjectTree_SelectedItemChanged(object sender, EventArgs e)
        {
            // The new active screen is computed before _lastActiveScreen is overwritten so the
            // comparison uses the old one. For example, moving between two elements of the same
            // screen gives false, while moving to an element under another screen gives true.
            var activeScreen = CalculateActiveScreen();

            OnPropertyChanged(nameof(SelectedNode));
            SelectionChanged?.Invoke(this, !ReferenceEquals(_lastActiveScreen, activeScreen));
            _lastActiveScreen = activeScreen;

            AddAppCommand.RaiseCanExecuteChanged();
            AddScreenCommand.RaiseCanExecuteChanged();
        }

        public void ClearRecorderSelection() => ClearSelection?.Invoke(this, EventArgs.Empty);

        public CapturedObjectsTreeModel ObjectTree { get; }

        public void OnLoaded()
        {
            // Settings are applied first, so window geometry and options are in place before the
            // tree refreshes and Loaded subscribers run.
            LoadRecorderSettings();
            ObjectTree.Refresh();
            Loaded?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Loaded;

        public void AddApp(CapturedObjectNode app)
        {
            ObjectTree.AddApp(app);
            HasUnsavedChanges = true;
        }

        public void AddScreen(CapturedObjectNode screen)
        {
            // A screen needs an app as parent, so an empty tree gets a placeholder app named after
            // the screen; a screen named "Login" yields an app "Login app".
            if (ObjectTree.TreeItems.Count == 0)
            {
                CreateEmptyDefaultApplication(screen);
            }

            // With no selection this falls back to the first root app, which is the placeholder
            // just created if the tree was empty.
            var activeApp = CalculateActiveApp();
            ObjectTree.AddScreen(screen, activeApp);
            HasUnsavedChanges = true;
        }

        private void CreateEmptyDefaultApplication(CapturedObjectNode screen)
        {
            var emptyApp = new CapturedObjectNode(_browserService)
            {
                Name = screen.Name + " app",
                Type = "App",
            };
            AddApp(emptyApp);
        }

        public void AddElement(CapturedObjectNode element, bool keepParentSelected = false)
        {
            // The element goes under whichever screen ActiveScreen derives from the current
            // selection.
            ObjectTree.AddElement(element, ActiveScreen, keepParentSelected);
            HasUnsavedChanges = true;
        }

        public void DeleteElement(string elementId) => ObjectTree.DeleteElement(elementId);

        public async Task OnSave()
        {
            // The window stays disabled while saving; it is re-enabled only on the
            // validation-failure path, since success closes it.
            RecorderWindow.IsEnabled = false;
            // The first invalid node is selected so the user sees it, and nothing is saved or
            // closed.
            var invalidNode = ObjectTree.GetAllNodes()?.FirstOrDefault(n => !n.Model.IsValid);

            if (invalidNode != null)
            {
                ObjectTree.SetIsSelected(invalidNode);
                RecorderWindow.IsEnabled = true;
                return;
            }

            if (Saving != null)
            {
                await Saving.Invoke();
            }
            // Reached only after the awaited Saving task completes; closing with true then also
            // raises StopRecording.
            HasUnsavedChanges = false;
            Close(true);
        }

        public void Close() => Close(false);

        /// <summary>
        /// StopRecording is always raised before Closed; result is true from a save and false from
        /// the public Close().
        /// </summary>
        private void Close(bool result)
        {
            StopRecording?.Invoke(this, EventArgs.Empty);
            Closed?.Invoke(this, result);
        }

        public void OnToggleRecording()
        {
            // The current state picks the event, and the flag is flipped afterwards: when not
            // recording, StartRecording is raised and IsRecording becomes true.
            bool isRecording = IsRecording;
            (isRecording ? StopRecording : StartRecording)?.Invoke(this, EventArgs.Empty);
            IsRecording = !isRecording;
        }

        public void OnEnterKeyPressed() => EnterKeyPressed?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Removes whatever item is currently selected.
        /// </summary>
        public void OnDeleteKeyPressed() => ObjectTree.DeleteItem(ObjectTree.SelectedItem);

        public void PauseForNavigation() => PauseRecording?.Invoke(this, PauseForNavigationDuration);

        /// <summary>
        /// Unlike the toggle, this forces the flag to false whatever its current value.
        /// </summary>
        public void OnStopRecording()
        {
            StopRecording?.Invoke(this, EventArgs.Empty);
            IsRecording = false;
        }

        private void AddNewApp()
        {
            // Tries the localized base name, then "(1)", "(2)" and so on, until no root app has
            // that exact name; if the base name and "(1)" are taken, "(2)" is used.
            for (int appIndex = 0; appIndex < int.MaxValue; appIndex++)
            {
                string uniqueName = Resources.Recorder_NewApplication_DefaultName;
                if (appIndex > 0) uniqueName = $"{uniqueName} ({appIndex})";
                if (GetRootApps().Any(a => a.Name == uniqueName)) continue;

                var newApp = new CapturedObjectNode(_browserService)
                {
                    Name = uniqueName,
                    Type = "App",
                    ApplicationVersion = "1.0.0"
                };
                AddApp(newApp);
                break;
            }
        }

        /// <summary>
        /// Adds no node itself; it only signals the host through AddingNewScreen.
        /// </summary>
        private void AddNewScreen() => AddingNewScreen?.Invoke(this, EventArgs.Empty);

        public IEnumerable<CapturedObjectNode> GetRootApps()
        {
            // Returns an empty sequence rather than null when the tree or its items are missing.
            return ObjectTree?.TreeItems?.Select(a => a.Model) ?? Enumerable.Empty<CapturedObjectNode>();
        }

        public void HostDetailsControl(UserControl ctrl)
        {
            // A null control is ignored and any previously hosted control stays; a new one is
            // pinned to the top and stretched horizontally.
            if (ctrl != null)
            {
                ctrl.VerticalAlignment = VerticalAlignment.Top;
                ctrl.HorizontalAlignment = HorizontalAlignment.Stretch;
                DetailsControl = ctrl;
            }
        }

        private CapturedObjectNode CalculateActiveApp()
        {
            // The app is found by walking up from the selection by type: an element counts as
            // sitting two levels below its app. With no selection or any other type, the first
            // root app is used, or null when the tree is empty.
            return SelectedNode?.Type switch
            {
                "App" => SelectedNode,
                "Screen" => SelectedNode.Parent,
                "Element" => SelectedNode.Parent.Parent,
                _ => ObjectTree.TreeItems.FirstOrDefault()?.Model
            };
        }

        private CapturedObjectNode CalculateActiveScreen()
        {
            // With no selection, the first screen of the first app is used. An App selection gives
            // its first child, or null if it has none; a Screen gives itself; any other type gives
            // its parent.
            var workingNode = ObjectTree.SelectedItem?.Model;

            return workingNode == null
                ? ObjectTree.TreeItems.FirstOrDefault()?.Children?.FirstOrDefault()?.Model
                : workingNode.Type switch
                {
                    "App" => workingNode.Children.FirstOrDefault(),
                    "Screen" => workingNode,
                    _ => workingNode.Parent
                };
        }

        internal async Task<bool?> AskSavingConfirmation()
        {
            // The recorder window's native handle is passed as the owner of the dialog;
            // WindowInteropHelper reports IntPtr.Zero before the window has been shown.
            return await _browserService.ShowSaveChangesConfirmation(new WindowInteropHelper(RecorderWindow)?.Handle ?? IntPtr.Zero);
        }

        internal async Task<bool?> AskDiscardConfirmation()
        {
            return await _browserService.ShowDiscardChangesConfirmation(new WindowInteropHelper(RecorderWindow)?.Handle ?? IntPtr.Zero);
        }

        internal void LoadRecorderSettings()
        {
            // A missing settings section becomes a default object, so each nullable field below
            // simply leaves the current value in place.
            var recorderSettings = _settingsServiceWrapper.GetWorkflowPluginSettings().ObjectRecorderSettings ?? new ObjectRecorderSettings();

            if (recorderSettings.Height.HasValue) RecorderWindow.Height = recorderSettings.Height.Value;
            if (recorderSettings.Width.HasValue) RecorderWindow.Width = recorderSettings.Width.Value;
            if (recorderSettings.Top.HasValue) RecorderWindow.Top = recorderSettings.Top.Value;
            if (recorderSettings.Left.HasValue) RecorderWindow.Left = recorderSettings.Left.Value;
            // Assigning through the properties raises their change events, so subscribers see the
            // loaded values.
            if (recorderSettings.ConfirmEachStep.HasValue) ConfirmEveryStep = recorderSettings.ConfirmEachStep.Value;
            if (recorderSettings.AutoApplyChanges.HasValue) AutoApplyChanges = recorderSettings.AutoApplyChanges.Value;
        }

        internal void SaveRecorderSettings()
        {
            // Captures the current window geometry and both options; they are stored under the key
            // "ObjectRecorderSettings" and read back by LoadRecorderSettings.
            var recorderSettings = new ObjectRecorderSettings()
            {
                Height = RecorderWindow.Height,
                Width = RecorderWindow.Width,
                Top = RecorderWindow.Top,
                Left = RecorderWindow.Left,
                ConfirmEachStep = ConfirmEveryStep,
                AutoApplyChanges = AutoApplyChanges
            };

            _settingsServiceWrapper.SaveWorkflowPluginSetting(nameof(ObjectRecorderSettings), recorderSettings);
        }
    }
}
