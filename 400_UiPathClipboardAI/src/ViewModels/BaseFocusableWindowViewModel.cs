/*
 * Brings the view model's window to the foreground through the driver service, converting the
 * window's native handle into a UI node first. Both the handle and the node are cached; the node
 * is reused while the driver service still reports it valid, otherwise it is rebuilt from the
 * cached handle.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Shared.Recorder.Design.Extensions;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Extensions;

namespace UiPath.ClipboardAI.ViewModels
{
    internal abstract class BaseFocusableWindowViewModel : BaseWindowViewModel
    {
        private readonly IDriverService _driverService;
        private IntPtr _hWnd;
        private IUiNodeX _node;

        protected BaseFocusableWindowViewModel(IWizardManager wizardManager, IDriverService driverService)
            : base(wizardManager)
        {
            _driverService = driverService;
        }

        /// <summary>
        /// Does nothing when no node can be obtained, so callers need no separate check for a
        /// missing or unreadable window.
        /// </summary>
        public async Task ToForegroundAsync()
        {
            if (!TryGetWindowNode(out var node))
            {
                return;
            }

            await _driverService.ToForegroundSafe(node, 0, CancellationToken.None);
        }

        /// <summary>
        /// The handle is queried only while it is still zero, so later lookups reuse it. Any
        /// exception from the driver service or the handle lookup is traced as an error and
        /// reported as false instead of being thrown.
        /// </summary>
        protected virtual bool TryGetWindowNode(out IUiNodeX node)
        {
            node = null;

            try
            {
                if (_node != null && _driverService.IsValid(_node))
                {
                    node = _node;
                    return true;
                }

                if (_hWnd == IntPtr.Zero && !TryGetHandle(out _hWnd))
                {
                    return false;
                }

                _node = _driverService.GetFromWindowHandle((int)_hWnd);

                node = _node;

                return true;
            }
            catch (Exception error)
            {
                error.Trace(TraceEventType.Error);

                return false;
            }
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        protected virtual bool TryGetHandle(out IntPtr hWnd)
        {
            return Window.TryGetHandle(out hWnd);
        }
    }
}
