/*
 * Keeps a registry of object selection descriptions keyed by selection name. It uses them either
 * to start an indicate callback or to open a captured-objects recorder window.
 * RegisterObjectSelection fills the concurrent dictionary, and the lookup, capability checks and
 * GetAvailableObjectSelections read from it. ShowRecorder opens the recorder window on the
 * dispatcher, wires its Loaded and Closed events, and awaits a task that completes when the window
 * closes or fails to show. One window and its completion source are tracked at a time and are
 * cleared when that window finishes.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Shared.Threading;
using UiPath.Studio.ObjectBrowser.SelectionWizard.ViewModels;
using UiPath.Studio.ObjectBrowser.SelectionWizard.Views;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts.Desktop.MVVM;
using ObjectSelectionDescription = UiPath.Studio.ObjectBrowser.ActivitiesApi.ObjectSelectionDescription;
using LibSourceModel = UiPath.Studio.ObjectBrowser.Models.LibrarySourceModel;
using ObjectModel = UiPath.Studio.ObjectBrowser.Models.ObjectModel;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.Services;

namespace UiPath.Studio.ObjectBrowser.SelectionWizard.Services
{
    public class ObjectSelectionService : IObjectSelectionService
    {
        private readonly CapturedObjectsViewModel.Factory _capturedObjectsModel;
        private readonly IDispatcherService _dispatcherService;
        /// <summary>
        /// Keyed by SelectionName with the default case-sensitive string comparison.
        /// </summary>
        private readonly ConcurrentDictionary<string, ObjectSelectionDescription> _objectSelections = new ConcurrentDictionary<string, ObjectSelectionDescription>();
        private readonly IWindowFactory _windowFactory;
        /// <summary>
        /// Non-null while a recorder window is open; reset to null when it closes or fails to show.
        /// </summary>
        private IWindow _recorderWindow;
        /// <summary>
        /// Shared by every call made while a window is open, so all of those callers await the same
        /// result.
        /// </summary>
        private TaskCompletionSource<bool?> _recorderWindowTask;

        public ObjectSelectionService(IDispatcherService dispatcherService, IWindowFactory windowFactory,
            CapturedObjectsViewModel.Factory capturedObjectsModel)
        {
            _dispatcherService = dispatcherService;
            _windowFactory = windowFactory;
            _capturedObjectsModel = capturedObjectsModel;
        }

        public ObjectSelectionDescription GetSelectionDescription(string selectionName)
        {
            // ConcurrentDictionary rejects null keys, so a null name is answered directly with
            // null.
            if (selectionName == null)
                return null;

            _objectSelections.TryGetValue(selectionName, out var description);

            return description;
        }

        public async Task<bool?> ShowObjectSelection(LibSourceModel source, ObjectModel obj)
        {
            var selection = GetSelectionDescription(obj?.SelectionName);
            // Returns null when the object has no selection name, no registered selection, or a
            // selection without an indicate callback.
            if (selection?.OnIndicate == null)
                return null;

            // ReSharper disable once InconsistentlySynchronizedField
            return await selection.OnIndicate(new SelectionArgs
            {
                SelectionName = selection.SelectionName,
                ObjectReference = obj.Reference,
                SourceId = source.Id
            });
        }

        public async Task<bool?> ShowRecorder(LibSourceModel source, ObjectModel obj, string selectionName,
            ISelectionWizard wizard, IObjectBrowserWorkflowService wfService)
        {
            var recSelection = GetSelectionDescription(selectionName);
            return await ShowWizard(source, recSelection, wizard, obj, wfService);
        }

        private async Task<bool?> ShowWizard(LibSourceModel source, ObjectSelectionDescription selection, ISelectionWizard wizard, ObjectModel obj,
            IObjectBrowserWorkflowService wfService)
        {
            // Created before dispatching so that the local handlers below capture this instance.
            var viewModel = _capturedObjectsModel();

            // Window creation and event wiring run on the UI dispatcher.
            await _dispatcherService.InvokeAsync(() =>
            {
                // ReSharper disable once InconsistentlySynchronizedField
                if (_recorderWindow == null)
                {
                    // Only reached when no window is open; otherwise the call just awaits the
                    // existing window's task below.
                    _recorderWindow = _windowFactory.CreateWindow<CapturedObjectsWindow>(viewModel);
                    // ReSharper disable once InconsistentlySynchronizedField
                    _recorderWindowTask = new TaskCompletionSource<bool?>();

                    // Wizard initialization waits for the view model's Loaded event and is not
                    // awaited.
                    void OnLoaded(object sender, EventArgs e)
                    {
                        wizard.Init(source, selection, viewModel, obj, wfService)
                            .DoNotAwait();
                    }

                    // Removes both handlers so the window and view model hold no references to
                    // these closures after completion.
                    void ClearSubscriptions()
                    {
                        if (viewModel != null)
                            viewModel.Loaded -= OnLoaded;
                        if (_recorderWindow != null)
                            _recorderWindow.Closed -= HandleOnWindowExit;
                    }

                    void HandleOnWindowExit(object sender, EventArgs e)
                    {
                        HandleWindowResult(true);
                    }

                    // Closing the window reports true and a failed Show reports false.
                    // TrySetResult ignores any second completion.
                    void HandleWindowResult(bool? result)
                    {
                        ClearSubscriptions();
                        _recorderWindow = null;
                        // ReSharper disable once InconsistentlySynchronizedField
                        _recorderWindowTask?.TrySetResult(result);
                    }

                    viewModel.Loaded += OnLoaded;
                    // ReSharper disable once InconsistentlySynchronizedField
                    _recorderWindow.Closed += HandleOnWindowExit;
                    try
                    {
                        // ReSharper disable once InconsistentlySynchronizedField
                        _recorderWindow.Show();
                    }
                    catch (Exception ex)
                    {
                        // After a failed Show, the handlers are removed and the field is reset, so
                        // the next call creates a new window.
                        ex.Trace();
                        HandleWindowResult(false);
                    }
                }
            });

            // ReSharper disable once InconsistentlySynchronizedField
            return await _recorderWindowTask.Task;
        }

        public void RegisterObjectSelection(ObjectSelectionDescription desc)
        {
            // Unnamed selections are ignored; registering the same name again replaces the earlier
            // description.
            if (desc?.SelectionName == null)
                return;

            _objectSelections[desc.SelectionName] = desc;
        }

        public bool HasObjectSelection(ObjectModel obj)
        {
            var selection = GetSelectionDescription(obj?.SelectionName);
            if (selection == null)
                return false;

            var objectTypes = selection.SupportedObjectTypes;

            // With a null or empty SupportedObjectTypes list, any object type matches. With
            // ["A","B"] and obj.Type "C", the result is false.
            return objectTypes == null || objectTypes.Any() == false || selection.SupportedObjectTypes.Contains(obj.Type);
        }

        public bool HasRecordSelection(ObjectModel obj)
        {
            // Element objects always get false. Other objects get true if any registered selection
            // has a recorder factory, whatever the object's own selection name is.
            if (obj.Type != "Element")
                return _objectSelections.Any(s => s.Value.GetObjectRecorderFactory != null);

            return false;
        }

        public ObjectSelection[] GetAvailableObjectSelections()
        {
            // Returns a new array built from the registered descriptions, with flags showing which
            // callbacks each one provides.
            return _objectSelections.Values.Select(a => new ObjectSelection
            {
                SelectionName = a.SelectionName,
                DisplayName = a.DisplayName,
                RecordDisplayName = a.RecordDisplayName,
                HasIndicate = a.OnIndicate != null,
                HasRecorder = a.GetObjectRecorderFactory != null
            }).ToArray();
        }

        /// <summary>
        /// Arguments handed to a selection's OnIndicate callback, filled from the selection, the
        /// object reference and the source Id.
        /// </summary>
        private class SelectionArgs : UiPath.Studio.Activities.Api.ObjectLibrary.ISelectionArgs
        {
            public string SourceId { get; set; }
            public string ObjectReference { get; set; }
            public string SelectionName { get; set; }
        }
    }
}
