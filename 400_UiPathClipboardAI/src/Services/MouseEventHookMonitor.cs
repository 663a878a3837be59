/*
 * Installs a Win32 low-level mouse hook on its own STA dispatcher thread and forwards each hooked
 * mouse message to the registered listeners that track its event type. Start and Stop are guarded
 * by _started, so repeated calls do nothing, and both hooking and unhooking run on that same
 * dispatcher thread. Any listener can mark the event as blocked, which swallows the event instead
 * of passing it down the hook chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Shared.Activities.Design.Threading;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Win32;

namespace UiPath.ClipboardAI.Services
{
    internal class MouseEventHookMonitor : IMouseEventHookMonitor
    {
        private readonly List<IMouseEventHookListener> _listeners = new();
        private readonly IWin32Service _win32Service;

        private DispatcherThread? _dispatcherThread;
        private IntPtr _mouseHook;
        /// <summary>
        /// Holds the callback delegate in a field so it is not garbage-collected while native code
        /// can still call it.
        /// </summary>
        private HookProc _mouseHookProc;
        private bool _started;

        public MouseEventHookMonitor(IWin32Service win32Service)
        {
            _win32Service = win32Service;
        }

        public void AddListener(IMouseEventHookListener listener)
        {
            _listeners.Add(listener);
        }

        public void Start()
        {
            if (_started)
            {
                return;
            }

            _started = true;

            _dispatcherThread = new DispatcherThread(System.Threading.ApartmentState.STA, true);
            _dispatcherThread.Start();

            _mouseHookProc = OnMouseProc;
            _mouseHook = _dispatcherThread.Execute(() => _win32Service.SetWindowHook(HookType.WH_MOUSE_LL, _mouseHookProc));
        }

        public void Stop()
        {
            if (!_started)
            {
                return;
            }

            _started = false;

            _dispatcherThread!.Execute(() => _win32Service.UnhookWindowsHook(_mouseHook));
            _dispatcherThread.Stop();
            _dispatcherThread = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private IntPtr OnMouseProc(int code, IntPtr wParam, IntPtr lParam)
        {
            // A negative code means the hook must pass the message on without processing it.
            if (code < 0)
            {
                return _win32Service.CallNextHook(IntPtr.Zero, code, wParam, lParam);
            }

            var eventType = (HookEventType)wParam.ToInt32();
            if (!_listeners.Any(l => l.IsTrackedEventType(eventType)))
            {
                return _win32Service.CallNextHook(IntPtr.Zero, code, wParam, lParam);
            }

            // Nothing is marshaled unless some listener tracks this event. A zero lParam yields a
            // default struct, so listeners then receive the default cursor position.
            var hookStruct = lParam != IntPtr.Zero
                ? (MouseLLHookStruct)Marshal.PtrToStructure(lParam, typeof(MouseLLHookStruct))!
                : default;
            var monitorEvent = new MouseMonitorEvent(eventType)
            {
                CursorPosition = hookStruct.CursorPosition.ToPoint()
            };

            foreach (var listener in _listeners.Where(l => l.IsTrackedEventType(eventType)))
            {
                listener.HandleMouseEvent(monitorEvent);
            }

            if (monitorEvent.IsBlocked)
            {
                // A nonzero return stops the message from reaching later hooks and the target
                // window.
                return new IntPtr(1);
            }

            return _win32Service.CallNextHook(IntPtr.Zero, code, wParam, lParam);
        }
    }
}
