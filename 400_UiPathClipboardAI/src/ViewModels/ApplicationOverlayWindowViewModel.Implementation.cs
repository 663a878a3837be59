/*
 * Shows a topmost, transparent tool window over a UI target node and hides it again. ShowAsync
 * keeps the window as it is when it already shows over an equal node. Otherwise it hides the
 * window, checks the node, finds an area off the UI thread, moves the window off-screen, styles
 * it, shows it through the dispatcher and attaches it to the node. If attaching fails, it hides
 * the window again. The attached node is kept in _target: IsSameTargetAsync compares against it
 * and Hide clears it. Window must be assigned before ShowAsync runs, because ShowAsync calls it
 * without a null check.
 */
using System.Threading.Tasks;
using System.Drawing;

using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design.Contracts;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Models;
using UiPath.Shared.Recorder.Design.Windows.Contracts;
using UiPath.Shared.Recorder.Design.Extensions;
using UiPath.UIAutomationNext.Activities.Design.Services;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.ClipboardAI.ViewModels;

internal class ApplicationOverlayWindowViewModel : BaseViewModel, IApplicationOverlayWindowViewModel
{
    private readonly Shared.Recorder.Services.Contracts.IWin32Service _sharedWin32Service;
    private readonly IWin32Service _win32Service;
    private readonly IDriverService _driverService;
    private readonly IDispatcherService _dispatcherService;
    private readonly IWindowAttachService _attachNodeService;
    private IUiNodeX? _target;
    private ApplicationOverlayType _type;

    /// <summary>
    /// Parameterless path that resolves all five services from ServiceResolver.
    /// </summary>
    public ApplicationOverlayWindowViewModel() : this(
            ServiceResolver.Get<IWin32Service>(),
            ServiceResolver.Get<IDriverService>(),
            ServiceResolver.Get<IDispatcherService>(),
            ServiceResolver.Get<IWindowAttachService>(),
            ServiceResolver.Get<Shared.Recorder.Services.Contracts.IWin32Service>())
    {
    }

    public ApplicationOverlayWindowViewModel(
           IWin32Service win32Service,
           IDriverService driverService,
           IDispatcherService dispatcherService,
           IWindowAttachService attachNodeService,
           Shared.Recorder.Services.Contracts.IWin32Service sharedWin32Service)
    {
        _sharedWin32Service = sharedWin32Service;
        _win32Service = win32Service;
        _driverService = driverService;
        _dispatcherService = dispatcherService;
        _attachNodeService = attachNodeService;
    }

    public IWindow Window { get; set; }

    public ApplicationOverlayType Type { get => _type; set => SetIfChanged(value, ref _type); }

    /// <summary>
    /// Returns true when the window ends up attached over the target, or was already showing over
    /// an equal node. Returns false when the node is invalid, has no usable area or cannot be
    /// attached.
    /// </summary>
    public async Task<bool> ShowAsync(AppOverlayInfo info)
    {
        // Type is updated before any check, so it changes even when the call returns false.
        Type = info.Type;
        IUiNodeX target = info.Node;
        if (IsVisible())
        {
            if (await IsSameTargetAsync(target)) return true;
            HideWindow();
        }

        if (!_driverService.IsValid(target)) return false;

        var wHandle = Window.EnsureHandle();
        return await Task.Run(async () =>
        {
            // An explicit area in info takes precedence over the driver's position.
            // AttachNodeAsync still receives the raw info.Area, which may be null.
            Rectangle? area = info.Area ?? _driverService.GetPosition(target, false, true);
            // A missing or empty rectangle aborts before the window is touched.
            if (area is null or { IsEmpty: true }) return false;

            // Moves the window to (-10000, -10000) so it sits off-screen while it is styled, shown
            // and attached.
            _win32Service.SetWindowPosition(wHandle, new(-10000, -10000));
            _sharedWin32Service.AsTransparentWindow(wHandle, true);
            _sharedWin32Service.AsToolWindow(wHandle, true);
            // Inside Task.Run, so showing the window is marshalled back through the dispatcher.
            await _dispatcherService.InvokeAsync(ShowWindow);
            if (!await _attachNodeService.AttachNodeAsync(wHandle, target, info.Area, AttachNodeMode.Application))
            {
                await _dispatcherService.InvokeAsync(HideWindow);
                return false;
            }

            // _target is recorded only after a successful attach.
            _target = target;
            _dispatcherService.DoEvents();
            return true;
        });
    }

    public void Hide()
    {
        // Does nothing when the window is not visible. Otherwise it clears _target, so the next
        // ShowAsync cannot short-circuit on the old node.
        if (!IsVisible()) return;
        _target = null;
        var wHandle = Window.EnsureHandle();
        if (wHandle != System.IntPtr.Zero) _win32Service.SetWindowPosition(wHandle, new(-10000, -10000));
        HideWindow();
        _dispatcherService.DoEvents();
    }

    private void ShowWindow()
    {
        Window.Topmost = true;
        Window.Show();
    }

    private void HideWindow()
    {
        Window.Topmost = false;
        Window.Hide();
    }

    /// <summary>
    /// Safe to call before Window is assigned.
    /// </summary>
    private bool IsVisible() => Window is not null && Window.IsVisible;

    private async Task<bool> IsSameTargetAsync(IUiNodeX target)
    {
        if (_target is null) return false;
        // The node comparison runs on a thread-pool thread.
        return await Task.Run(() => _driverService.AreEqual(target, _target));
    }
}
