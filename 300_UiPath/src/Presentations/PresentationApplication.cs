/*
 * Wraps one PowerPoint COM application together with one current presentation, and offers opening
 * or attaching, saving, PDF export, macros, slide selection, shape lookup and sensitivity labels.
 * The factory builds an instance around a PptComWrapper and must then call
 * InternalOpenPresentation. That call picks the presentation in this order: by window handle, then
 * by path among the open presentations, then by creating a new file, then by opening from disk.
 * The CurrentPresentation setter releases the previous COM reference before storing a new one.
 * _shouldCloseDocument decides whether ClosePresentation really closes the document. Dispose
 * closes the presentation and then disposes the wrapper, and a failed open also calls Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using UiPath.Presentations.Extensions;
using UiPath.Presentations.Helpers;
using UiPath.Shared.Desktop;

namespace UiPath.Presentations;

/// <summary>
/// Members such as NumberOfSlides and SaveAsPdf's slide check dereference CurrentPresentation, so
/// InternalOpenPresentation has to succeed before they are used.
/// </summary>
internal sealed class PresentationApplication : IPresentation, IDisposable
{
    /// <summary>
    /// Dispose sets this to null; the null-conditional call there lets a second Dispose pass
    /// safely.
    /// </summary>
    private PptComWrapper _app;
    /// <summary>
    /// Only AutoSavePresentation reads this, so it gates the saves that follow a label change.
    /// </summary>
    private readonly bool _autoSave;
    private PresentationArguments _arguments;
    /// <summary>
    /// Starts from arguments.CloseDocumentOnDispose and is set to false whenever an already-open
    /// presentation is attached, so ClosePresentation then only releases the reference.
    /// </summary>
    private bool _shouldCloseDocument;
    /// <summary>
    /// Both operation objects are created on first access and receive this instance.
    /// </summary>
    private ISlideOperations _slideOperations;
    private ISlideContentOperations _slideContentOperations;

    private Presentation _currentPresentation;

    public ISlideOperations SlideOperations =>
        _slideOperations ??= new SlideOperations(this);

    public ISlideContentOperations SlideContentOperations =>
        _slideContentOperations ??= new SlideContentOperations(this);

    public Presentation CurrentPresentation
    {
        get => _currentPresentation;
        // Releasing the old COM reference first means that replacing the presentation does not
        // keep the previous one referenced.
        private set
        {
            MarshalHelpers.ReleaseAndClearComObject(ref _currentPresentation);
            _currentPresentation = value;
        }
    }

    /// <summary>
    /// Null when there is no presentation; RunMacro uses it to qualify the macro name.
    /// </summary>
    public string Location => CurrentPresentation?.FullName;

    public PresentationApplication(PptComWrapper pptComWrapper, bool autoSave = true)
    {
        _app = pptComWrapper;
        _autoSave = autoSave;
    }

    public int NumberOfSlides
    {
        get
        {
            // The Slides collection is released once Count has been read.
            using (CurrentPresentation.Slides.DisposeWithReleaseComObject(out var slides))
                return slides.Count;
        }
    }

    public int Hwnd
    {
        get
        {
            var hwnd = GetPresentationMainWindow();
            // GetPresentationMainWindow returns 0 when the presentation has no window; the code
            // then falls back to the application's own window.
            return hwnd <= 0 ? _app.ComApp.HWND : hwnd;
        }
    }

    /// <summary>
    /// GetWindowThreadProcessId returns a thread id; a value of 0 or less means failure, and the
    /// property then reports 0 instead of the unset process id.
    /// </summary>
    public int Pid => NativeMethods.GetWindowThreadProcessId((IntPtr)_app.ComApp.HWND, out var processId) <= 0
        ? 0
        : processId;

    /// <summary>
    /// The arguments are stored and normalized first, because every later lookup uses
    /// _arguments.Path. The window handle is used only when it is positive and
    /// attachToAnyPresentation is false.
    /// </summary>
    internal void InternalOpenPresentation(PresentationArguments arguments, bool onlyIfFileIsOpened, bool attachToAnyPresentation)
    {
        InitializeArguments(arguments);
        try
        {
            if (arguments.WindowHandle > 0 && !attachToAnyPresentation)
            {
                using var _ = _app.ComApp.Windows.DisposeWithReleaseComObject(out var sWindows);
                var windowsPresentation = FindExistingPresentation(_arguments.WindowHandle, sWindows);
                if (windowsPresentation == null)
                    throw new PowerPointException(Properties.UiPath_Presentations.PresentationApplication_Initialize_CannotFindPresentation);
                // A presentation found through its window already belonged to the user, so it is
                // not closed on dispose.
                _shouldCloseDocument = false;
                CurrentPresentation = windowsPresentation;
                return;
            }

            using var _1 = _app.ComApp.Presentations.DisposeWithReleaseComObject(out var sPresentations);
            // With attachToAnyPresentation, the first open presentation is returned whatever its
            // path.
            var presentations = FindExistingPresentation(_arguments.Path, sPresentations, attachToAnyPresentation);
            var newPresentation = false;
            if (presentations != null)
            {
                _shouldCloseDocument = false;
                CurrentPresentation = presentations;
            }
            else
            {
                // In attach-only mode nothing is opened or created from disk.
                if (onlyIfFileIsOpened)
                    throw new PowerPointException(Properties.UiPath_Presentations.PresentationApplication_Initialize_CannotFindPresentation);

                // Returns true only when a new file was created. False means the path is not a
                // local PowerPoint file or the file exists, and in that case it is opened.
                newPresentation = CreateNewPresentationIfNeededAndUpdatePath(_arguments, sPresentations);
                if (!newPresentation)
                    InitializeCurrentPresentation(_arguments, sPresentations);
            }

            // Skip setting labels if a new presentation was created.
            if (!newPresentation)
                UpdateSensitivityLabel(this, _arguments.SensitivityOperation, _arguments.SensitivityLabel, true);
        }
        catch (Exception ex)
        {
            // Any failure releases the presentation and the wrapper. COM errors are rewrapped with
            // a context message that includes the path.
            Dispose();
            throw ex is COMException comEx
                ? new PowerPointException(comEx.GetMessage(PowerPointContext.PresentationApplicationInitialize, arguments.Path), ex)
                : ex;
        }
    }

    public void BringToFront()
    {
        // A minimized window is restored first so that bringing it to the foreground makes it
        // visible.
        if (_app.ComApp.WindowState == PpWindowState.ppWindowMinimized)
            _app.ComApp.WindowState = PpWindowState.ppWindowNormal;

        NativeMethods.SetForegroundWindow((IntPtr)_app.ComApp.HWND);
        _app.ComApp.Activate();
    }

    public void SaveAsPdf(string filePath)
    {
        // Silently does nothing when no presentation is loaded.
        if (CurrentPresentation == null) return;

        FileInfo fileInfo;
        try
        {
            // The FileInfo constructor throws for malformed paths; any such error is turned into
            // an ArgumentException.
            fileInfo = new FileInfo(filePath);
        }
        catch
        {
            throw new ArgumentException(string.Format(Properties.UiPath_Presentations.PresentationApplication_InvalidPdfFileSpecified, filePath));
        }
        // The extension is compared case-insensitively, so "Report.PDF" is accepted.
        if (!string.Equals(fileInfo.Extension, PowerPointConstants.PdfExtension, StringComparison.InvariantCultureIgnoreCase))
            throw new ArgumentException(string.Format(Properties.UiPath_Presentations.PresentationApplication_ExtensionMustBePdf, fileInfo.Name));
        // An empty presentation is rejected before PowerPoint is asked to export it.
        if (NumberOfSlides == 0)
            throw new PowerPointException(string.Format(Properties.UiPath_Presentations.SavePresentationFileAs_EmptyPresentation, filePath));

        // FileInfo.FullName resolves a relative path against the current directory.
        CurrentPresentation.SaveAs(fileInfo.FullName, PpSaveAsFileType.ppSaveAsPDF, MsoTriState.msoCTrue);
    }

    public void SaveAs(PresentationSaveAsType saveAsType, string filePath, bool replaceExisting)
    {
        // Does nothing when there is no presentation; GetPpSaveAsFileType maps the requested type.
        CurrentPresentation?.SaveAs(filePath, saveAsType.GetPpSaveAsFileType(), MsoTriState.msoCTrue);
    }

    public object RunMacro(string macroName, IList<object> parameters)
    {
        // The macro is qualified with the presentation's full name, so "Main" becomes
        // "<FullName>!Main". A null parameter list becomes an empty array.
        return PowerPointContextHelper.Execute(() =>
        {
            parameters ??= new List<object>();
            return _app.ComApp.Run($"{Location}!{macroName}", parameters.ToArray());
        }, PowerPointContext.RunMacro);
    }
    /// <summary>
    /// Errors from Close are traced and swallowed. The reference is released in finally either way,
    /// so a repeat call returns early.
    /// </summary>
    public void ClosePresentation()
    {
        if (CurrentPresentation is null) return;

        try
        {
            if (_shouldCloseDocument)
                CurrentPresentation.Close();
        }
        catch (Exception ex)
        {
            Trace.TraceError(ex.ToString());
        }
        finally
        {
            MarshalHelpers.ReleaseAndClearComObject(ref _currentPresentation);
        }
    }

    /// <summary>
    /// Indexes are 1-based. With 3 slides, 1 to 3 pass, while 0 and 4 throw. An empty presentation
    /// gets its own message first.
    /// </summary>
    public void ValidateSlideIndex(int slideIndex)
    {
        if (NumberOfSlides == 0)
            throw new ArgumentException(string.Format(Properties.UiPath_Presentations.InvalidIndex_PresentationEmpty, slideIndex));
        if (slideIndex < 1 || NumberOfSlides < slideIndex)
            throw new ArgumentException(string.Format(Properties.UiPath_Presentations.SlideIndexOutOfBounds, slideIndex, 1, NumberOfSlides));
    }

    public void SelectSlide(int slideIndex)
    {
        ValidateSlideIndex(slideIndex);
        // Navigation goes through the application's active window and its view; both COM objects
        // are released afterwards.
        using (_app.ComApp.ActiveWindow.DisposeWithReleaseComObject(out var activeWindow))
        using (activeWindow.View.DisposeWithReleaseComObject(out var view))
            view.GotoSlide(slideIndex);
    }

    /// <summary>
    /// Does nothing for the Nothing operation or for a presentation that is not a
    /// PresentationApplication. The label step runs with a 60-second timeout and retries for all
    /// errors. The save that follows retries only for the default error set, and it still saves
    /// only when the instance's _autoSave is true.
    /// </summary>
    internal static void UpdateSensitivityLabel(IPresentation presentation, PptLabelOperation operation, IPptLabelObject label, bool autoSave)
    {
        if (operation == PptLabelOperation.Nothing)
            return;

        if (!(presentation is PresentationApplication targetPp))
            return;

        ExecuteInReadyState(() =>
        {
            // The cast assumes that PptLabelOperation and SensitivityLabelOperation share numeric
            // values.
            var sensitivityLabelData = new SensitivityLabelOperationData()
            {
                Target = targetPp?.CurrentPresentation,
                Operation = (SensitivityLabelOperation)operation,
                LabelId = label?.LabelId,
                Justification = label?.Justification,
                ExceptionWrapper = ex => new PowerPointException(string.Format(Properties.UiPath_Presentations.Exception_SensitivityLabelOperationFailed, operation, label?.LabelId ?? string.Empty), ex)
            };
            SensitivityLabelUtils.ProcessSensitivityLabelOperation(sensitivityLabelData);
        }, timeoutMilliseconds: 60000, retryForAllErrors: true);

        if (!autoSave)
            return;

        ExecuteInReadyState(targetPp.AutoSavePresentation, timeoutMilliseconds: 60000, retryForAllErrors: false);
    }

    /// <summary>
    /// Returns a label with an empty LabelId when the target is not a PresentationApplication or no
    /// label is found. Justification is never filled.
    /// </summary>
    internal static IPptLabelObject GetSensitivityLabel(IPresentation presentation)
    {
        var defaultValue = new PptLabelObject { LabelId = string.Empty };

        if (!(presentation is PresentationApplication targetPp))
            return defaultValue;

        // The Get operation writes the found id back into sensitivityLabelData, which is copied
        // out below.
        ExecuteInReadyState(() =>
        {
            var sensitivityLabelData = new SensitivityLabelOperationData()
            {
                Target = targetPp.CurrentPresentation,
                Operation = SensitivityLabelOperation.Get,
                ExceptionWrapper = ex => new PowerPointException(string.Format(Properties.UiPath_Presentations.Exception_SensitivityLabelOperationFailed, SensitivityLabelOperation.Get, string.Empty), ex)
            };
            SensitivityLabelUtils.ProcessSensitivityLabelOperation(sensitivityLabelData);
            if (!string.IsNullOrEmpty(sensitivityLabelData.LabelId))
            {
                defaultValue.LabelId = sensitivityLabelData.LabelId;
            }
        }, timeoutMilliseconds: 60000, retryForAllErrors: true);

        return defaultValue;
    }

    /// <summary>
    /// The readiness check always returns true, so the helper's timeout and retry settings decide
    /// how the action runs. On failure it throws a PowerPointException with the generic not-ready
    /// message when there are no error codes, and with the codes otherwise. The default timeout is
    /// 300000 ms, which is five minutes.
    /// </summary>
    internal static void ExecuteInReadyState(Action actionToExecuteWhenReady, long timeoutMilliseconds = 300000, bool retryForAllErrors = false)
    {
        ExecuteInReadyStateHelper.ExecuteInReadyState<PowerPointException>(() => true,
                                                      actionToExecuteWhenReady,
                                                      errCodes => throw new PowerPointException(
                                                          errCodes.IsNullOrEmpty()
                                                              ? Properties.UiPath_Presentations.ApplicationNotReady
                                                              : string.Format(Properties.UiPath_Presentations.PowerpointOperationFailed, errCodes)
                                                      ),
                                                      timeoutMilliseconds,
                                                      retryForAllErrors);
    }


    /// <summary>
    /// A missing name makes the COM indexer throw, and this is rethrown as ArgumentException. A
    /// null shape also throws. When extraCondition rejects the shape, default(T) is returned
    /// without calling action. The shape, the slide and the Shapes collection are all released
    /// before returning.
    /// </summary>
    internal T ApplyForShapeByName<T>(int slideIndex, string shapeName, Func<Shape, Shapes, T> action, Predicate<Shape> extraCondition = null)
    {
        var result = default(T);
        using (CurrentPresentation.Slides.DisposeWithReleaseComObject(out var slides))
        {
            ValidateSlideIndex(slideIndex);
            using (slides[slideIndex].DisposeWithReleaseComObject(out var slide))
            using (slide.Shapes.DisposeWithReleaseComObject(out var shapes))
            {
                Shape shape = null;
                try
                {
                    shape = shapes[shapeName];
                }
                catch (Exception ex)
                {
                    throw new ArgumentException(string.Format(Properties.UiPath_Presentations.ShapeNotFound, shapeName, slideIndex), ex);
                }

                if (shape != null)
                {
                    try
                    {
                        if (extraCondition == null || extraCondition(shape))
                            result = action(shape, shapes);
                    }
                    finally
                    {
                        MarshalHelpers.ReleaseAndClearComObject(ref shape);
                    }
                    return result;
                }
                throw new ArgumentException(string.Format(Properties.UiPath_Presentations.ShapeNotFound, shapeName, slideIndex));
            }
        }
    }
    /// <summary>
    /// Adapts an Action into the generic overload by returning null.
    /// </summary>
    internal void ApplyForShapeByName(int slideIndex, string shapeName, Action<Shape, Shapes> actionOnMatchingShape, Predicate<Shape> extraCondition = null)
    {
        ApplyForShapeByName<object>(slideIndex, shapeName, (s, ss) =>
        {
            actionOnMatchingShape(s, ss);
            return null;
        }, extraCondition);
    }

    /// <summary>
    /// Changes the caller's arguments object in place. Path is normalized, and the template path is
    /// made absolute only when creation is allowed.
    /// </summary>
    private void InitializeArguments(PresentationArguments arguments)
    {
        _arguments = arguments;
        _shouldCloseDocument = arguments.CloseDocumentOnDispose;

        _arguments.Path = _arguments.Path.GetUsablePath();
        if (_arguments.CreateIfNotExists)
            _arguments.SlideMasterTemplatePath = _arguments.SlideMasterTemplatePath.ConvertToFullPath();
    }

    /// <summary>
    /// A window matches when its own HWND or its root ancestor equals the handle. COM collections
    /// are 1-based. Each window is released, and its Presentation is returned to the caller.
    /// </summary>
    private static Presentation FindExistingPresentation(int hwnd, DocumentWindows windows)
    {
        for (var i = 1; i <= windows.Count; i++)
        {
            using (windows[i].DisposeWithReleaseComObject(out var window))
            {
                if (window.HWND != hwnd && NativeMethods.GetAncestor((IntPtr)window.HWND, NativeMethods.Ga.GaRoot).ToInt32() != hwnd)
                    continue;

                return window.Presentation;
            }
        }
        return null;
    }
    /// <summary>
    /// Paths are compared ignoring case. Non-matching presentations are released, and the returned
    /// one is owned by the caller.
    /// </summary>
    private static Presentation FindExistingPresentation(string presentationPath, Microsoft.Office.Interop.PowerPoint.Presentations presentations, bool anyPresentation)
    {
        for (var i = 1; i <= presentations.Count; i++)
        {
            var currentPresentation = presentations[i];
            if (string.Equals(presentationPath, currentPresentation.FullName, StringComparison.OrdinalIgnoreCase) || anyPresentation)
                return currentPresentation;
            MarshalHelpers.ReleaseAndClearComObject(ref currentPresentation);
        }
        return null;
    }
    /// <summary>
    /// Creates a presentation only when the path names a local PowerPoint file that does not exist
    /// yet. Without CreateIfNotExists it throws. The label is applied with autoSave false because
    /// the SaveAs that follows writes the file.
    /// </summary>
    private bool CreateNewPresentationIfNeededAndUpdatePath(PresentationArguments arguments, Microsoft.Office.Interop.PowerPoint.Presentations presentations)
    {
        if (!arguments.Path.IsLocalPowerPointFile() || File.Exists(arguments.Path))
            return false;

        if (!arguments.CreateIfNotExists)
            throw new PowerPointException(string.Format(Properties.UiPath_Presentations.PresentationApplication_PathNotFoundNotAllowedToCreateNew, arguments.Path));

        CurrentPresentation = presentations.Add();

        // Update from input label if there is one.
        UpdateSensitivityLabel(this, arguments.SensitivityOperation, arguments.SensitivityLabel, false);

        // Using a save as after updating the label will make it so that the file is not marked as modified.
        CurrentPresentation.SaveAs(arguments.Path, PpSaveAsFileType.ppSaveAsDefault, MsoTriState.msoTriStateMixed);
        // Path takes the full name reported by PowerPoint after saving.
        arguments.Path = CurrentPresentation.FullName;

        return true;
    }
    /// <summary>
    /// Returns the root ancestor of the presentation's first window, or 0 when it has none.
    /// </summary>
    private int GetPresentationMainWindow()
    {
        var hwnd = (IntPtr)0;
        using (CurrentPresentation.Windows.DisposeWithReleaseComObject(out var windows))
        {
            if (windows.Count >= 1)
                using (windows[1].DisposeWithReleaseComObject(out var window))
                    hwnd = NativeMethods.GetAncestor((IntPtr)window.HWND, NativeMethods.Ga.GaRoot);
        }
        return (int)hwnd;
    }
    private void InitializeCurrentPresentation(PresentationArguments arguments, Microsoft.Office.Interop.PowerPoint.Presentations presentations)
    {
        // Without passwords the file opens directly, with ReadOnly, Untitled false, and a window
        // only if CreateWindow is set. With a password it opens in protected view and is then
        // switched to editing with EditPassword; a null result throws.
        if (string.IsNullOrEmpty(arguments.Password) && string.IsNullOrEmpty(arguments.EditPassword))
            CurrentPresentation = presentations.Open(arguments.Path,
                                                     arguments.ReadOnly.ToMsoTriState(),
                                                     MsoTriState.msoFalse,
                                                     arguments.CreateWindow ? MsoTriState.msoTrue : MsoTriState.msoFalse);
        else
        {
            using (presentations.Application.DisposeWithReleaseComObject(out var application))
            using (application.ProtectedViewWindows.DisposeWithReleaseComObject(out var pvw))
            using (pvw.Open(arguments.Path, arguments.Password, MsoTriState.msoFalse).DisposeWithReleaseComObject(out var protectedViewWindow))
                CurrentPresentation = protectedViewWindow.Edit(arguments.EditPassword) ??
                                      throw new PowerPointException(string.Format(Properties.UiPath_Presentations.PresentationApplication_Initialize_CannotOpenFile, arguments.Path));
        }
    }

    /// <summary>
    /// Saves only when the instance was built with autoSave true.
    /// </summary>
    internal void AutoSavePresentation()
    {
        if (_autoSave)
            CurrentPresentation.Save();
    }

    /// <summary>
    /// The presentation is closed before the wrapper is disposed, since closing goes through the
    /// wrapper's application.
    /// </summary>
    public void Dispose()
    {
        ClosePresentation();
        _app?.Dispose();
        _app = null;
    }
}
