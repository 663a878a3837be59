/*
 * Connects an object recorder to a captured-objects view model so that recorded apps, screens and
 * elements can be edited in a tree and saved to an object library. Init creates the recorder from
 * the selection's factory, gets the repository, seeds the tree from an existing App or Screen, and
 * only then attaches the view-model and recorder event handlers. Recorder events add screens and
 * elements to the tree and update a details view model created on first need; view-model events
 * start, pause, stop, confirm, clear or edit in the recorder. Saving walks each root app
 * depth-first, adding or updating library objects and keeping one AppVersion under each App. Two
 * flags and a one-slot semaphore stop tree changes made while handling recorder events from being
 * processed again as user selections.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Interop;
using UiPath.Platform.ObjectLibrary;
using UiPath.Platform.ObjectRecorder;
using UiPath.Shared.Threading;
using UiPath.Studio.ObjectBrowser.ActivitiesApi;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.SelectionWizard.Services;
using UiPath.Studio.ObjectBrowser.SelectionWizard.ViewModels;
using UiPath.Studio.ObjectBrowser.Services;

namespace UiPath.Studio.ObjectBrowser.Workflow.Services
{
    public class SelectionWizard : ISelectionWizard
    {
        /// <summary>
        /// Name given to an App's version object when the captured node has no ApplicationVersion
        /// or the repository holds no AppVersion for the App.
        /// </summary>
        private const string DefaultVersion = "1.0.0";

        /// <summary>
        /// One-slot lock held for the whole of OnSelectionChanged; OnObjectRecorded reads its
        /// CurrentCount to tell whether a selection change is in progress (0 means it is).
        /// </summary>
        private readonly SemaphoreSlim selectionChangedLock = new SemaphoreSlim(1, 1);

#pragma warning disable IDE0044 // Add readonly modifier
        private IObjectRecorder _recorder;
        private ObjectRecorderStartOptions _startOptions;
        private IObjectDetailsViewModel _objectDetailsViewModel;
        private ICapturedObjectsViewModel _capturedViewModel;
        private ObjectRepository _repo;
        private IObjectBrowserWorkflowService _browserService;
        private ObjectSelectionDescription _selection;
        /// <summary>
        /// Created by RecordSingleScreen and completed by OnObjectRecorded when a Screen arrives;
        /// it stays null when no single-screen recording is waiting.
        /// </summary>
        private TaskCompletionSource<bool> _recordSingleScreenOperation;
        /// <summary>
        /// True only while OnObjectSelected updates the tree, so OnSelectionChanged returns at once
        /// for any selection change raised meanwhile.
        /// </summary>
        private bool _handlingObjectSelected;
        /// <summary>
        /// Same guard as above for OnObjectRecorded.
        /// </summary>
        private bool _handlingObjectRecorded;
        private LibrarySourceModel _source;
#pragma warning restore IDE0044 // Add readonly modifier

        public SelectionWizard()
        {
        }

        /// <summary>
        /// The view model is stored before CreateRecorder because that method reads its
        /// RecorderWindow. The tree is seeded before SetRecorderEvents so the seeding raises
        /// nothing into the handlers, and HasUnsavedChanges is reset afterwards so the seeded nodes
        /// do not count as edits.
        /// </summary>
        public async Task Init(LibrarySourceModel source, ObjectSelectionDescription selection, ICapturedObjectsViewModel capturedViewModel, ObjectModel obj, IObjectBrowserWorkflowService wfService)
        {
            _capturedViewModel = capturedViewModel;
            _browserService = wfService;
            _selection = selection;
            _source = source;
            CreateRecorder(selection);

            // The cast throws InvalidCastException when the workflow service does not implement
            // IRepoProvider.
            _repo = ((IRepoProvider)wfService).GetRepo(source, true);

            await PopulateNodesWithExistingObjects(obj);

            SetRecorderEvents();

            _capturedViewModel.HasUnsavedChanges = false;
            _startOptions.ConfirmEveryStep = _capturedViewModel.ConfirmEveryStep;
            _recorder.UpdateOptions(_startOptions);
        }

        /// <summary>
        /// Does no work; the wizard is driven entirely by the events attached in Init.
        /// </summary>
        public Task Show()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Each call adds a further subscription to every event, so calling Init twice would make
        /// each handler run twice.
        /// </summary>
        private void SetRecorderEvents()
        {
            _capturedViewModel.StartRecording += OnStartRecording;
            _capturedViewModel.StopRecording += OnStopRecording;
            _capturedViewModel.PauseRecording += OnPauseRecording;
            _capturedViewModel.Saving += OnSave;
            _capturedViewModel.SelectionChanged += OnSelectionChanged;
            _capturedViewModel.AddingNewScreen += RecordSingleScreen;
            _capturedViewModel.AutoApplyChangesChanged += OnAutoApplyChangesChanged;
            _capturedViewModel.ConfirmEveryStepChanged += OnConfirmEveryStepChanged;
            _capturedViewModel.EnterKeyPressed += OnEnterKeyPressed;
            _capturedViewModel.ClearSelection += OnClearSelection;

            _recorder.ObjectSelected += OnObjectSelected;
            _recorder.ObjectRecorded += OnObjectRecorded;
            _recorder.ObjectDeleted += OnObjectDeleted;
            // Only the view model's flag is reset here; the recorder itself is not touched.
            _recorder.Stopped += (s, e) =>
            {
                _capturedViewModel.IsRecording = false;
            };
            _recorder.Closing += (s, e) => _capturedViewModel.Close();
        }

        private async void OnClearSelection(object sender, EventArgs e)
        {
            await Clear(false);
        }

        private void OnAutoApplyChangesChanged(object sender, bool e)
        {
            if (_objectDetailsViewModel != null)
                _objectDetailsViewModel.EnableAutoApplyChanges = e;
        }

        private void OnConfirmEveryStepChanged(object sender, bool e)
        {
            if (_startOptions != null) _startOptions.ConfirmEveryStep = e;
            if (_recorder != null) _recorder.UpdateOptions(_startOptions);
        }

        /// <summary>
        /// A null active screen, or one whose Data is not a recorder object, starts a recording
        /// that first asks for an application; otherwise elements are recorded inside that screen.
        /// Both calls are fire-and-forget.
        /// </summary>
        private async void OnStartRecording(object sender, EventArgs e)
        {
            if (!(_capturedViewModel.ActiveScreen?.Data is IRecorderObject))
            {
                RecordWithScreenFirst().DoNotAwait();
            }
            else
            {
                RecordElements().DoNotAwait();
            }
        }

        private async void OnStopRecording(object sender, EventArgs e)
        {
            await StopRecorder();
        }

        /// <summary>
        /// The pause request is dropped when nothing is recording.
        /// </summary>
        private async void OnPauseRecording(object sender, TimeSpan e)
        {
            if (_capturedViewModel.IsRecording && _recorder != null)
            {
                await _recorder.PauseAsync(e);
            }
        }

        /// <summary>
        /// Adds the selected object to the tree with false as the second argument and shows it in
        /// the details panel. A null argument still adds a node whose fields are all null.
        /// </summary>
        private async void OnObjectSelected(object sender, ObjectSelectedEventArgs e)
        {
            InitializeObjectDetailsViewModel();
            try
            {
                _handlingObjectSelected = true;
                _capturedViewModel.AddElement(new CapturedObjectNode(_browserService)
                {
                    Id = e?.RecordedObject?.Id,
                    Name = e?.RecordedObject?.Name,
                    Type = e?.RecordedObject?.Type,
                    Data = e?.RecordedObject
                }, false);

                _objectDetailsViewModel.RecorderObject = e?.RecordedObject;
            }
            finally
            {
                _handlingObjectSelected = false;
            }

        }

        private async void OnObjectRecorded(object sender, ObjectRecordedEventArgs e)
        {
            InitializeObjectDetailsViewModel();
            try
            {
                _handlingObjectRecorded = true;
                // Only "Screen" and "Element" are handled; any other type, or a null type, does
                // nothing.
                switch (e?.RecordedObject?.Type)
                {
                    case "Screen":
                        var screenData = new CapturedObjectNode(_browserService)
                        {
                            Id = e?.RecordedObject?.Id,
                            Name = e?.RecordedObject?.Name,
                            Type = "Screen",
                            Data = e?.RecordedObject
                        };
                        _capturedViewModel.AddScreen(screenData);

                        // This completes the wait in RecordSingleScreen once a screen arrives. The
                        // completion source is set to null only after that wait returns, so a
                        // second screen that arrives in between finds it already completed and
                        // leaves it as it is.
                        if (_recordSingleScreenOperation != null)
                        {
                            _recordSingleScreenOperation.TrySetResult(true);
                        }
                        // The recorder is cleared with false (keeping the application) and then
                        // the new screen is shown in the details panel.
                        await Clear(false);
                        _objectDetailsViewModel.RecorderObject = e?.RecordedObject;
                        break;

                    case "Element":
                        // True when the semaphore is free, i.e. no OnSelectionChanged is running
                        // at this moment.
                        bool activeScreenChanged = selectionChangedLock.CurrentCount > 0;
                        _capturedViewModel.AddElement(new CapturedObjectNode(_browserService)
                        {
                            Id = e?.RecordedObject?.Id,
                            Name = e?.RecordedObject?.Name,
                            Type = e?.RecordedObject?.Type,
                            Data = e?.RecordedObject
                        }, activeScreenChanged);
                        // The details panel is emptied after an element is recorded, unlike a
                        // screen, which stays shown.
                        _objectDetailsViewModel.RecorderObject = null;
                        await Clear(false);
                        break;

                    default:
                        break;
                }
            }
            finally
            {
                _handlingObjectRecorded = false;
            }
        }

        /// <summary>
        /// Returns when no details view model exists yet or a recorder handler is changing the
        /// tree. Otherwise, under the lock, it confirms the pending recorder step, clears the
        /// recorder (the application too when the active screen changed), shows the selected node's
        /// object, and while recording hands that object to the recorder to edit.
        /// </summary>
        private async void OnSelectionChanged(object sender, bool activeScreenChanged)
        {
            if (_objectDetailsViewModel == null) return;

            if (_handlingObjectRecorded || _handlingObjectSelected) return;

            try
            {
                await selectionChangedLock.WaitAsync();
                await Confirm();
                await Clear(activeScreenChanged);
                var recorderObject = _capturedViewModel.SelectedNode?.Data as IRecorderObject;
                _objectDetailsViewModel.RecorderObject = recorderObject;

                if (_capturedViewModel.SelectedNode?.Data != null && _capturedViewModel.IsRecording)
                {
                    await _recorder.EditAsync(_capturedViewModel.SelectedNode?.Data as IRecorderObject, CancellationToken.None);
                }
            }
            finally
            {
                selectionChangedLock.Release();
            }
        }

        /// <summary>
        /// Created only once, from the recorder; the cast yields null when the recorder's control
        /// is not a UserControl.
        /// </summary>
        private void InitializeObjectDetailsViewModel()
        {
            if (_objectDetailsViewModel == null)
            {
                _objectDetailsViewModel = _recorder.GetObjectDetailsViewModel();
                _objectDetailsViewModel.EnableAutoApplyChanges = _capturedViewModel.AutoApplyChanges;
                _capturedViewModel.HostDetailsControl(_objectDetailsViewModel.Control as System.Windows.Controls.UserControl);
            }
        }

        private async void OnObjectDeleted(object sender, ObjectDeletedEventArgs e)
        {
            // Removes the tree node with the recorded object's id; a null argument passes a null
            // id.
            _capturedViewModel.DeleteElement(e?.RecordedObject?.Id);
        }

        private async void OnEnterKeyPressed(object sender, EventArgs e)
        {
            await Confirm();
        }

        /// <summary>
        /// While recording it confirms, clears including the application, then waits until
        /// OnObjectRecorded receives a Screen. When not recording it starts a recording that asks
        /// for an application, waits for the first screen, and then stops the recorder. In both
        /// cases the completion source is dropped once the wait returns.
        /// </summary>
        private async void RecordSingleScreen(object sender, EventArgs args)
        {
            _recordSingleScreenOperation = new TaskCompletionSource<bool>();
            if (_capturedViewModel.IsRecording)
            {
                await Confirm();
                await Clear(true);
                await _recordSingleScreenOperation.Task;
            }
            else
            {
                _startOptions.Application = null;
                _startOptions.ChangeApplication = true;
                StartRecorder(_startOptions, CancellationToken.None);

                await _recordSingleScreenOperation.Task;
                await StopRecorder();
            }
            _recordSingleScreenOperation = null;
        }

        /// <summary>
        /// A null Application with ChangeApplication set makes the recording begin with choosing an
        /// application.
        /// </summary>
        private async Task RecordWithScreenFirst()
        {
            _startOptions.Application = null;
            _startOptions.ChangeApplication = true;
            StartRecorder(_startOptions, CancellationToken.None);
        }

        /// <summary>
        /// Recording targets the active screen's object; ChangeApplication is true only if that
        /// object is null, which OnStartRecording already rules out.
        /// </summary>
        private async Task RecordElements()
        {
            var selectedScreen = _capturedViewModel.ActiveScreen.Data as IRecorderObject;
            _startOptions.Application = _capturedViewModel.ActiveScreen.Data as IRecorderObject;
            _startOptions.ChangeApplication = selectedScreen == null;

            StartRecorder(_startOptions, CancellationToken.None);
        }

        /// <summary>
        /// Throws InvalidOperationException when the selection, its factory delegate or the
        /// delegate's result is missing. The recorder window handle stays IntPtr.Zero when the view
        /// model has no recorder window.
        /// </summary>
        private void CreateRecorder(ObjectSelectionDescription selection)
        {
            if (!(selection?.GetObjectRecorderFactory?.Invoke() is IObjectRecorderFactory recorderFactory)) throw new InvalidOperationException("Unable to obtain object recorder factory");

            var mainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
            IntPtr recorderWindowHandle = IntPtr.Zero;
            if (_capturedViewModel?.RecorderWindow != null)
            {
                recorderWindowHandle = new WindowInteropHelper(_capturedViewModel.RecorderWindow).Handle;
            }
            var options = new ObjectRecorderCreateOptions()
            {
                MainWindowHandle = mainWindowHandle,
                RecorderWindowHandle = recorderWindowHandle
            };

            _recorder = recorderFactory.Create(options);
            _startOptions = new ObjectRecorderStartOptions();
        }

        /// <summary>
        /// The pending recorder step is confirmed first so it is part of the tree being saved;
        /// afterwards the browser is told the content of this source changed (a null id if the
        /// source is null).
        /// </summary>
        private async Task OnSave()
        {
            await Confirm();
            IEnumerable<CapturedObjectNode> apps = _capturedViewModel.GetRootApps();
            foreach (var app in apps)
            {
                await Save(app, null, CancellationToken.None);
            }

            _browserService.OnContentChanged(new[] { _source?.Id });
        }

        /// <summary>
        /// Nodes with a Reference are read, overwritten from the node and updated; new nodes get a
        /// unique name and are added under the parent's reference. Children of an App are saved
        /// under its AppVersion rather than the App. Example: a new App named A with no
        /// ApplicationVersion is added as "A" (or "A (1)" if taken), gets the ObjectSelectionName
        /// content and an AppVersion named "1.0.0", and its screens are added below that version.
        /// </summary>
        private async Task<LibraryObject> Save(CapturedObjectNode capturedObj, LibraryObject parent, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();

            LibraryObject libObj;
            if (capturedObj.Reference != null)
            {
                libObj = await _repo.Get(capturedObj.Reference, ct);
                Map(libObj, capturedObj);
                await _repo.Update(libObj, ct);
            }
            else
            {
                capturedObj.Name = await GetName(capturedObj.Name, parent, ct);
                libObj = await _repo.Add(Map(capturedObj), ct, parent?.Reference);
            }

            if (capturedObj.Data is IRecorderObject obj)
            {
                await _recorder.SaveToLibrary(libObj, obj, _repo, ct);
            }

            parent = libObj;
            if (capturedObj.Type == "App")
            {
                // Only the first AppVersion found is used; any others are left as they are.
                var version = (await _repo.Enumerate(ct, libObj.Reference, "AppVersion")).FirstOrDefault();
                if (version == null)
                {
                    await _repo.AddContent(libObj.Reference, "ObjectSelectionName", _selection.SelectionName, ct);
                    version = await _repo.Add(new LibraryObject
                    {
                        Name = capturedObj.ApplicationVersion ?? DefaultVersion,
                        Type = "AppVersion"
                    }, ct, parent.Reference);
                }
                else
                {
                    version.Name = capturedObj.ApplicationVersion ?? DefaultVersion;
                    await _repo.Update(version, ct);
                }

                parent = version;
            }

            var children = capturedObj?.GetChildren(false) ?? Enumerable.Empty<CapturedObjectNode>();
            foreach (var node in children)
            {
                await Save(node, parent, ct);
            }

            return libObj;
        }

        /// <summary>
        /// NameExists returning null means the name is free. Otherwise suffixes are tried in order:
        /// with "Login" and "Login (1)" taken, the result is "Login (2)". Each attempt is one
        /// repository call.
        /// </summary>
        private async Task<string> GetName(string name, LibraryObject parent, CancellationToken ct)
        {
            var exists = await _repo.NameExists(name, parent?.Reference, ct);
            if (exists == null)
            {
                return name;
            }

            for (int i = 1; i < int.MaxValue; i++)
            {
                string adjustedName = $"{name} ({i})";
                exists = await _repo.NameExists(adjustedName, parent?.Reference, ct);
                if (exists == null)
                {
                    return adjustedName;
                }
            }

            throw new InvalidOperationException("Unable to find a unique name");
        }

        /// <summary>
        /// TaxonomyType falls back to "Element" only for Element nodes whose taxonomy is blank; for
        /// other types a blank value is copied as it is.
        /// </summary>
        private LibraryObject Map(CapturedObjectNode source)
        {
            return new LibraryObject
            {
                Reference = source.Reference,
                Name = source.Name,
                Type = source.Type,
                Description = source.Description,
                TaxonomyType = string.IsNullOrWhiteSpace(source.TaxonomyType) && source.Type == "Element" ? source.Type : source.TaxonomyType
            };
        }

        /// <summary>
        /// Same mapping applied to an existing object, including overwriting its Reference with the
        /// node's own.
        /// </summary>
        private void Map(LibraryObject destination, CapturedObjectNode source)
        {
            destination.Reference = source.Reference;
            destination.Name = source.Name;
            destination.Type = source.Type;
            destination.Description = source.Description;
            destination.TaxonomyType = string.IsNullOrWhiteSpace(source.TaxonomyType) && source.Type == "Element" ? source.Type : source.TaxonomyType;
        }

        /// <summary>
        /// An App node is always built but is added to the tree only when the origin is an App or a
        /// Screen; any other origin, or null, leaves the tree empty. The version name comes from
        /// the first AppVersion, or DefaultVersion.
        /// </summary>
        private async Task PopulateNodesWithExistingObjects(ObjectModel recordingOrigin)
        {
            var ct = CancellationToken.None;

            var capturedApp = new CapturedObjectNode(_browserService)
            {
                Type = "App"
            };

            switch (recordingOrigin?.Type)
            {
                case "App":
                    capturedApp.Reference = recordingOrigin.Reference;
                    capturedApp.Name = recordingOrigin.Name;
                    capturedApp.Description = recordingOrigin.Description;
                    capturedApp.ApplicationVersion = (await _repo.Enumerate(ct, capturedApp.Reference, "AppVersion"))
                        .FirstOrDefault()?.Name ?? DefaultVersion;

                    _capturedViewModel.AddApp(capturedApp);
                    break;

                case "Screen":
                    var capturedScreen = new CapturedObjectNode(_browserService)
                    {
                        Type = "Screen",
                        Reference = recordingOrigin.Reference,
                        Name = recordingOrigin.Name,
                        Description = recordingOrigin.Description
                    };
                    // The screen's recorder data is loaded from the library and shown in the
                    // details panel, which creates that view model here.
                    var libaryScreen = await _repo.Get(recordingOrigin.Reference, ct);
                    capturedScreen.Data = await _recorder.LoadFromLibrary(libaryScreen, _repo, ct);

                    capturedApp.AddChild(capturedScreen);
                    InitializeObjectDetailsViewModel();
                    _objectDetailsViewModel.RecorderObject = capturedScreen.Data as IRecorderObject;

                    // The App's fields are read through GetParent on the screen's ParentRef.
                    var capturedApplication = await
                        _repo.GetParent(recordingOrigin.ParentRef, ct);

                    capturedApp.Reference = capturedApplication.Reference;
                    capturedApp.Name = capturedApplication.Name;
                    capturedApp.Description = capturedApplication.Description;
                    capturedApp.ApplicationVersion = (await _repo.Enumerate(ct, capturedApp.Reference, "AppVersion"))
                        .FirstOrDefault()?.Name ?? DefaultVersion;

                    _capturedViewModel.AddApp(capturedApp);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// StartAsync is not awaited, so IsRecording becomes true before the recorder has actually
        /// started; nothing happens when there is no recorder.
        /// </summary>
        private void StartRecorder(ObjectRecorderStartOptions options, CancellationToken ct)
        {
            if (_recorder != null)
            {
                _recorder.StartAsync(options, ct).DoNotAwait();
                _capturedViewModel.IsRecording = true;
            }
        }

        /// <summary>
        /// Does nothing unless a recording is running; IsRecording is reset only after the recorder
        /// has stopped.
        /// </summary>
        private async Task StopRecorder()
        {
            if (_capturedViewModel.IsRecording && _recorder != null)
            {
                await _recorder.StopAsync();
                _capturedViewModel.IsRecording = false;
            }
        }

        /// <summary>
        /// Confirms the recorder's pending step, and only while recording.
        /// </summary>
        private async Task Confirm()
        {
            if (_capturedViewModel.IsRecording && _recorder != null)
            {
                await _recorder.ConfirmAsync();
            }
        }

        /// <summary>
        /// Only while recording; clearApp is passed straight to the recorder.
        /// </summary>
        private async Task Clear(bool clearApp)
        {
            if (_capturedViewModel.IsRecording && _recorder != null)
            {
                await _recorder.ClearAsync(clearApp);
            }
        }
    }
}
