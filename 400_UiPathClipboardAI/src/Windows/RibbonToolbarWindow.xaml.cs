/*
 * Runs a WPF toolbar window that centers itself near the bottom of the screen and reports the
 * native handles of its island popup, open tooltip and step content. The tray methods minimize and
 * restore it. The extension notifications move it far off-screen and back, with _isOffScreen and
 * _isHidden keeping the two sets of calls consistent. Loaded captures the window handle,
 * initializes the view model and subscribes to system preference changes. Closed disposes the drag
 * behavior and the view model and unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Win32;
using UiPath.ClipboardAI.Behaviors;
using UiPath.ClipboardAI.Controls.Ribbon.Contracts;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Ribbon;
using UiPath.ClipboardAI.Windows.Contracts;
using UiPath.Shared.Activities.Design.Extensions;
using UiPath.Shared.Recorder.Services.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Services;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.ClipboardAI.Windows;

internal partial class RibbonToolbarWindow : Window, IToolbarWindow, ITrayWindow
{
    private readonly IWin32Service _win32Service;
    private readonly IUiCoordinatesProvider _uiCoordinatesProvider;
    private readonly RibbonToolbarViewModel _viewModel;
    private readonly DragWindowFromAnywhereBehavior _dragWindowFromAnywhereBehavior;
    /// <summary>
    /// Holds the Top value saved by NotifyExtensionWindowShown; NotifyExtensionWindowClosed puts it
    /// back.
    /// </summary>
    private double _offScreenRestorePosition;
    /// <summary>
    /// While true, tray Show and Hide are ignored; only the two extension notifications set or
    /// clear it.
    /// </summary>
    private bool _isOffScreen;
    /// <summary>
    /// Remembers a tray Hide so that NotifyExtensionWindowClosed can show the window again.
    /// </summary>
    private bool _isHidden;
    private bool _isLoaded;
    private bool _isContentRendered;
    /// <summary>
    /// Handle of the tooltip that is currently open, or zero when none is open.
    /// </summary>
    private nint _openToolTipHandle;

    internal RibbonToolbarWindow(RibbonToolbarViewModel vm)
    {
        _win32Service = ServiceResolver.Instance.Get<IWin32Service>();
        _uiCoordinatesProvider = ServiceResolver.Instance.Get<IUiCoordinatesProviderFactory>().Create(this);

        // The view model and DataContext are set before InitializeComponent, so XAML bindings
        // resolve against the view model from the start.
        vm.Window = this;
        _viewModel = vm;
        DataContext = vm;

        InitializeComponent();

        _dragWindowFromAnywhereBehavior = new DragWindowFromAnywhereBehavior(this);

        Loaded += OnLoaded;
        LayoutUpdated += OnLayoutUpdated;
        ContentRendered += OnContentRendered;
    }

    /// <summary>
    /// Stays zero until OnLoaded reads it; the extension notifications pass it to the Win32
    /// service.
    /// </summary>
    public nint WindowHandle { get; private set; }

    void ITrayWindow.Show()
    {
        if (_isOffScreen)
        {
            return;
        }

        _isHidden = false;

        WindowState = WindowState.Normal;
        Activate();
    }

    void ITrayWindow.Hide()
    {
        if (_isOffScreen)
        {
            return;
        }

        _isHidden = true;

        // ShowInTaskbar is true only during the minimize, so the window ends minimized with no
        // taskbar entry. OnStateChanged sets it back to true when the state returns to Normal.
        ShowInTaskbar = true;
        WindowState = WindowState.Minimized;
        ShowInTaskbar = false;
    }

    void ITrayWindow.Close()
    {
        Close();
    }

    public IEnumerable<nint> GetTopMostComponentsHandles()
    {
        var dynamicIslandHandle = GetDynamicIslandHandle();
        if (dynamicIslandHandle != IntPtr.Zero)
        {
            yield return dynamicIslandHandle;
        }
    }

    /// <summary>
    /// Yields the open tooltip first, then the island popup, then the step content handles, each
    /// only when present.
    /// </summary>
    public IEnumerable<nint> GetComponentsHandles()
    {
        if (_openToolTipHandle != IntPtr.Zero)
        {
            yield return _openToolTipHandle;
        }

        var dynamicIslandHandle = GetDynamicIslandHandle();
        if (dynamicIslandHandle != IntPtr.Zero)
        {
            yield return dynamicIslandHandle;
        }

        foreach (var contentComponentsHandle in GetContentComponentsHandles())
        {
            yield return contentComponentsHandle;
        }
    }

    public void NotifyExtensionWindowShown()
    {
        if (_isOffScreen)
        {
            return;
        }

        // The flag is set first, so a second call returns early and keeps the first saved
        // position.
        _isOffScreen = true;

        // For example, a Top of 800 is saved here and restored when the extension window closes.
        _offScreenRestorePosition = Top;
        _viewModel.DynamicIslandViewModel?.Disable();

        // The window stays in Normal state but sits far above any screen, and is marked as a tool
        // window.
        Top = -99999;
        ShowInTaskbar = false;

        _win32Service.AsToolWindow(WindowHandle, true);
    }

    public void NotifyExtensionWindowClosed()
    {
        if (!_isOffScreen)
        {
            return;
        }

        // The flag is cleared before the Show call below, otherwise that call would return at its
        // off-screen guard.
        _isOffScreen = false;

        Top = _offScreenRestorePosition;
        ShowInTaskbar = true;

        _win32Service.AsToolWindow(WindowHandle, false);

        if (_isHidden)
        {
            ((ITrayWindow)this).Show();
        }

        // If the window is still minimized, the island stays disabled until OnStateChanged sees
        // Normal.
        if (WindowState == WindowState.Normal)
        {
            _viewModel.DynamicIslandViewModel?.Enable();
        }
    }

    public void NotifyEnsureVisibilityRequested()
    {
        _viewModel.ActiveToolbarStepViewModel?.NotifyEnsureVisibilityRequestedAsync();
    }

    protected override void OnStateChanged(EventArgs e)
    {
        base.OnStateChanged(e);

        // Keeps the island's enabled state in step with the window state; Normal also restores the
        // taskbar entry that Hide removed.
        if (WindowState == WindowState.Minimized)
        {
            _viewModel.DynamicIslandViewModel?.Disable();
        }

        if (WindowState == WindowState.Normal)
        {
            ShowInTaskbar = true;
            _viewModel.DynamicIslandViewModel?.Enable();
        }
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);

        // Owned windows are closed before this one; a failure in one does not stop the rest.
        foreach (var window in OwnedWindows)
        {
            TryCloseWindow((Window)window);
        }
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);

        _dragWindowFromAnywhereBehavior.Dispose();

        // Detaches the static event attached in OnLoaded; a static event would otherwise keep a
        // reference to this closed window.
        SystemEvents.UserPreferenceChanged -= OnSystemEventsUserPreferenceChanged;

        _viewModel.IsClosed = true;
        _viewModel.Dispose();
    }

    protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
        base.OnGotKeyboardFocus(e);

        // Whenever the window gets focus outside the content control, focus is moved into it.
        if (!RefContentControl.IsKeyboardFocusWithin)
        {
            Keyboard.Focus(RefContentControl);
        }
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Loaded can fire more than once; this guard makes the setup run only once.
        if (_isLoaded)
        {
            return;
        }

        _isLoaded = true;
        WindowHandle = new WindowInteropHelper(this).Handle;

        _viewModel.Initialize();

        // This event handles case where multiple monitors are extended horizontally and connected/disconnected
        SystemEvents.UserPreferenceChanged += OnSystemEventsUserPreferenceChanged;
    }

    private void OnLayoutUpdated(object sender, EventArgs e)
    {
        if (!_isLoaded)
        {
            return;
        }

        // Every layout pass before ContentRendered re-centers the window, because its actual size
        // can still change. The first pass after rendering unsubscribes the handler.
        if (!_isContentRendered)
        {
            CenterWindowAboveTaskbar();
            return;
        }

        LayoutUpdated -= OnLayoutUpdated;
    }

    private void OnContentRendered(object sender, EventArgs e)
    {
        _isContentRendered = true;
    }

    private void OnDynamicIslandPopupOpened(object sender, EventArgs e)
    {
        var handle = GetDynamicIslandHandle();
        if (handle == IntPtr.Zero)
        {
            return;
        }

        // Makes the island popup's native window topmost as soon as it opens.
        _win32Service.AsTopMost(handle, true, true);
    }

    private nint GetDynamicIslandHandle()
    {
        if (!DynamicIslandPopup.IsOpen)
        {
            return IntPtr.Zero;
        }

        // The popup child's HwndSource gives the popup's native window; zero is returned if it has
        // not been created yet.
        if (PresentationSource.FromVisual(DynamicIslandPopup.Child) is not HwndSource h || h.Handle == IntPtr.Zero)
        {
            return IntPtr.Zero;
        }

        return h.Handle;
    }

    private IEnumerable<nint> GetContentComponentsHandles()
    {
        // If the content's UserControl does not implement IRibbonStepWithComponentsView, no
        // content handles are reported.
        if (RefContentControl.GetAllVisual<UserControl>().SingleOrDefaultSafe() is not IRibbonStepWithComponentsView stepView)
        {
            return Enumerable.Empty<nint>();
        }

        return stepView.GetComponentsHandles();
    }

    private void OnRefDynamicIslandMessageFocusHandlerGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        _viewModel.DynamicIslandViewModel?.StartHighlight();
    }

    private void OnRefDynamicIslandMessageFocusHandlerLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        _viewModel.DynamicIslandViewModel?.StopHighlight();
    }

    private void OnToolTipOpened(object sender, RoutedEventArgs e)
    {
        if (sender is not ToolTip toolTip)
        {
            return;
        }

        if (PresentationSource.FromVisual(toolTip) is not HwndSource source || source.Handle == IntPtr.Zero)
        {
            return;
        }

        _openToolTipHandle = source.Handle;

        // The tooltip is made topmost and remembered so that GetComponentsHandles includes it.
        _win32Service.AsTopMost(_openToolTipHandle, true, true);
    }

    private void OnToolTipClosed(object sender, RoutedEventArgs e)
    {
        _openToolTipHandle = IntPtr.Zero;
    }

    private void CenterWindowAboveTaskbar()
    {
        var screenArea = _uiCoordinatesProvider.GetWpfScreenArea();
        if (screenArea.HasValue)
        {
            var area = screenArea.Value;
            // Places the window 90% of the way down the free vertical space. For example, a height
            // of 1000 at top 0 and an ActualHeight of 100 give (1000-100)*0.9 = 810. A width of
            // 1920 and an ActualWidth of 400 give Left = 760.
            Top = (Convert.ToDouble(area.Height) - ActualHeight) * 0.9 + area.Top;
            Left = (Convert.ToDouble(area.Width) - ActualWidth) / 2 + area.Left;
        }
    }

    private void OnSystemEventsUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
    {
        var screenArea = _uiCoordinatesProvider.GetWpfScreenArea();
        if (screenArea.HasValue)
        {
            var area = screenArea.Value;
            // Uses Width and Height, not ActualWidth and ActualHeight; the casts drop fractions.
            var window = new Rectangle((int)Left, (int)Top, (int)Width, (int)Height);
            if (window.X < area.X)
            {
                Left = area.X;
            }
            // The right and bottom checks run after the left and top checks, so they win when the
            // window is larger than the area. For example, Left 1800 with width 400 in a 1920-wide
            // area gives a Right of 2200, so Left becomes 1520.
            if (area.Right < window.Right)
            {
                Left = area.Right - window.Width;
            }
            if (window.Y < area.Y)
            {
                Top = area.Y;
            }
            if (area.Bottom < window.Bottom)
            {
                Top = area.Bottom - window.Height;
            }
        }
    }

    private static void TryCloseWindow(Window window)
    {
        // Any exception is swallowed so that OnClosing can continue with the other owned windows.
        try
        {
            window.Close();
        }
        catch
        {
            // ignore
        }
    }

    /// <summary>
    /// EnsureHandle creates the native window handle if it does not exist yet, even before the
    /// window is shown.
    /// </summary>
    IntPtr UiPath.Shared.Recorder.Design.Windows.Contracts.IWindow.EnsureHandle() => new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
}
