/*
 * Keeps a most-recent-first history of top-level window handles by listening to native window and
 * browser-tab events, and passes activations on to registered listeners. Initialize starts an STA
 * dispatcher thread and runs StartAsync on it. StartAsync builds an event monitor from
 * _monitorConfig and then registers the provider with the proxy. Window events go through
 * ProcessEvent to ProcessHwndEvent, which updates the handle list under a lock and then notifies
 * window listeners; tab events go to the tab listeners. TryGetLastActiveWindow walks the list from
 * newest to oldest, prunes handles that no longer qualify and returns the first usable window.
 * Stop disposes the monitor and clears the history, and Dispose also stops the thread and drops
 * all listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Services.Contracts;
using System.Threading;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Models;
using UiPath.Shared.Activities.Design.Threading;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Triggers;
using UiPath.UIAutomationNext.Activities.Triggers;
using UiPath.UIAutomationNext.Services;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.ClipboardAI.Services
{
    internal class ActiveWindowTriggerProvider : IActiveWindowTriggerProvider, IActiveWindowListenerRegistry
    {
        /// <summary>
        /// Cap on the handle history. When an activation pushes Count past this value,
        /// OnForegroundGained drops the oldest entry, so at most 1000 handles are kept.
        /// </summary>
        private const int MaxLength = 1000;
        private readonly IEventMonitorFactory _eventMonitorFactory;
        private readonly IDriverService _driverService;
        private readonly IApplicationFilterService _applicationFilterService;
        private readonly IConfigService _configService;
        private readonly ITaggedLogger _logger;
        private readonly ITelemetryService _telemetryService;
        private readonly IWin32Service _win32Service;
        private readonly Lazy<IActiveWindowListenersProxy> _proxy;

        /// <summary>
        /// Handle history, newest first: activation moves a handle to the head and minimize removes
        /// it. Every read and write except the debug log locks on this list itself.
        /// </summary>
        private readonly LinkedList<IntPtr> _hwndsList = new LinkedList<IntPtr>();
        /// <summary>
        /// A listener that implements both listener interfaces is added to both lists by
        /// RegisterListener.
        /// </summary>
        private readonly List<IActiveWindowListener> _activeWindowListeners = new List<IActiveWindowListener>();
        private readonly List<IActiveBrowserTabListener> _activeTabListeners = new List<IActiveBrowserTabListener>();

        private DispatcherThread? _monitorThread;
        private IEventMonitor _monitor;
        /// <summary>
        /// Gates queries and event processing. StartAsync sets it before the monitor exists, and
        /// Stop clears it.
        /// </summary>
        private bool _isStarted;

        /// <summary>
        /// Selector and event pairs handed to the event monitor factory. The "&lt;wnd /&gt;"
        /// entries cover activation, minimize and foreground changes, and each browser entry covers
        /// tab activation for one browser process.
        /// </summary>
        private readonly List<(string selector, NNativeEventType eventType)> _monitorConfig = new List<(string selector, NNativeEventType eventType)>
        {
            ("<wnd />", NNativeEventType.WindowActivation),
            ("<wnd />", NNativeEventType.WindowMinimize),
            ("<wnd />", NNativeEventType.WindowForegroundGaining),
            ("<wnd />", NNativeEventType.WindowForegroundWaiting),
            ("<html app='chrome.exe' />", NNativeEventType.WebTabActivationAlt),
            ("<html app='msedge.exe' />", NNativeEventType.WebTabActivationAlt),
            ("<html app='firefox.exe' />", NNativeEventType.WebTabActivationAlt)
        };

        public ActiveWindowTriggerProvider(IEventMonitorFactory eventMonitorFactory,
            IDriverService driverService, 
            IApplicationFilterService applicationFilterService,
            ITaggedLoggerFactory factory,
            IConfigService configService,
            IWin32Service win32Service,
            ITelemetryService telemetryService,
            Lazy<IActiveWindowListenersProxy> proxy)
        {
            _eventMonitorFactory = eventMonitorFactory;
            _driverService=driverService;
            _applicationFilterService=applicationFilterService;
            _configService=configService;
            _win32Service=win32Service;
            _telemetryService=telemetryService;
            _proxy = proxy;
            _logger=factory.Create<ActiveWindowTriggerProvider>();
        }

        public void Initialize()
        {
            _monitorThread = new DispatcherThread(ApartmentState.STA, true);
            _monitorThread.Start();
            // _monitorThread is set before this call, so StartAsync running here passes its null
            // check and goes on to create the monitor. The returned task is not awaited.
            _monitorThread.Execute(() =>
            {
                StartAsync().DoNotAwait();
            });
        }

        public bool TryGetLastActiveWindow(out FocusedNodeResult? result)
        {
            result = null;

            // Before start or after Stop, the result is null and the list is not touched.
            if (!_isStarted)
            {
                return false;
            }

            // Uses the same lock as ProcessHwndEvent, so pruning cannot interleave with updates
            // from events.
            lock (_hwndsList)
            {
                return TryGetLastActiveWindowInternal(out result);
            }
        }

        public void RegisterListener(IActiveWindowCoreListener listener)
        {
            if (listener is IActiveWindowListener activeWindowListener)
            {
                _activeWindowListeners.Add(activeWindowListener);
            }

            if (listener is IActiveBrowserTabListener browserTabListener)
            {
                _activeTabListeners.Add(browserTabListener);
            }
        }

        public async Task StartAsync()
        {
            // On a first call without Initialize, Initialize creates the thread and runs
            // StartAsync again there. This call then returns without waiting for the monitor to be
            // created.
            if (_monitorThread is null)
            {
                Initialize();

                return;
            }

            // Repeated calls, for example from ShowAppAsync, do nothing once the provider has
            // started.
            if (_isStarted)
            {
                return;
            }

            // The flag is set before the await, so a second call made while the monitor is being
            // created returns early.
            _isStarted = true;

            await InitMonitor();
        }

        public void Stop()
        {
            if (!_isStarted)
            {
                return;
            }
            
            _isStarted = false;
            // _monitor is null if CreateMonitor never ran or failed. Because the flag is now
            // false, a later StartAsync creates a new monitor.
            _monitor?.Dispose();
            
            lock (_hwndsList)
            {
                _hwndsList.Clear();
            }
        }

        public void Dispose()
        {
            Stop();
            // The thread is stopped only after Stop has disposed the monitor.
            _monitorThread?.Stop();

            _activeTabListeners.Clear();
            _activeWindowListeners.Clear();
        }

        private bool TryGetLastActiveWindowInternal(out FocusedNodeResult? result)
        {
            result = null;

            if (_hwndsList.Count == 0)
            {
                return false;
            }

            // Removals are collected here and applied after the loop, because removing from a
            // LinkedList while foreach enumerates it throws.
            List<IntPtr> invalidated = new List<IntPtr>();

            foreach (var item in _hwndsList)
            {
                // check if the window is visible
                var node = _driverService.GetFromWindowHandle(item.ToInt32());

                // Example: with the list [A, B, C], where A is minimized and B qualifies, A is
                // pruned, B is returned and C is never checked.
                if (node is null || !_win32Service.IsVisible(item) || _win32Service.IsMinimized(item))
                {
                    invalidated.Add(item);
                    continue;
                }

                var processName = _driverService.GetAttribute<string>(node, UiNodeAttribute.Application);

                //do not show the app for given windows
                if (_applicationFilterService.IsSelectionIgnoredApplication(node, processName))
                {
                    invalidated.Add(item);
                    continue;
                }

                // The loop stops at the first window that passes every check, so result stays null
                // only when none does.
                result = GetResult(node, processName, item);

                _logger.Debug?.Write($"TryGetLastActiveWindow: hwnd={item}, processName={processName}, code={result?.ResultCode}");

                break;
            }

            invalidated.ForEach((tr) =>
            {
                _hwndsList.Remove(tr);
            });

            return result is object;
        }
        
        private FocusedNodeResult GetResult(IUiNodeX node, string processName, IntPtr hwnd)
        {
            var resultCode = SelectionResultCode.Success;

            // For a browser process, the window node is replaced by its browser node. If no
            // browser node is found, the window node is kept and the code becomes Exception, so
            // TryGetLastActiveWindow still returns true.
            if (SelectorService.IsBrowserExe(processName))
            {
	            var browserNode = _driverService.GetBrowserNode(node);

	            if (browserNode == null)
	            {
		            resultCode = SelectionResultCode.Exception;
	            }
	            else
	            {
		            node = browserNode;
	            }
            }

            return new FocusedNodeResult
            {
                Node = node,
                ApplicationNode = node,
                ProcessName = processName,
                ResultCode = resultCode,
                WindowHandle = hwnd,
                IsTriggerSource = true
            };
        }

        private async Task InitMonitor()
        {
            // Failures in creating the monitor or registering with the proxy are sent to telemetry
            // and not rethrown.
            try
            {
                CreateMonitor();

                // Registration comes only after the monitor exists. Reading _proxy.Value resolves
                // the lazy proxy at this point.
                _proxy.Value.RegisterProvider(this);
            }
            catch (Exception ex)
            {
                await _telemetryService.SendExceptionAsync(ex);
            }
        }

        private void CreateMonitor()
        {
            // Select is lazy, so the event data objects are built when the factory enumerates
            // them.
            var triggerArgs = _monitorConfig.Select(kvp => new SelectorTriggerNativeEventData { Selector = kvp.selector, EventType = kvp.eventType });

            _logger.Debug?.Write("CreateMonitor ::: START");

            _monitor = _eventMonitorFactory.Create(triggerArgs);

            _logger.Debug?.Write("CreateMonitor done");

            // Every native event the monitor raises goes through ProcessEvent.
            _monitor.OnNativeEvent += (_, ev) =>
            {
                ProcessEvent(ev);
            };
        }

        private void ProcessEvent(MonitorNativeEventArgs ev)
        {
            // Events that arrive after Stop are dropped.
            if (!_isStarted)
            {
                return;
            }

            switch (ev.EventType)
            {
                //wnd events
                case NNativeEventType.WindowActivation:
                case NNativeEventType.WindowMinimize:
                case NNativeEventType.WindowForegroundGaining:
                // WindowForegroundWaiting reaches ProcessHwndEvent, but it neither changes the
                // list nor notifies listeners. It only shows up in the debug log.
                case NNativeEventType.WindowForegroundWaiting:
                    ProcessHwndEvent(ev.EventType, ev.GetTriggerArguments<HwndArgs>());
                    break;
                case NNativeEventType.WebTabActivationAlt:
                    ProcessWebctrlEvent(ev.EventType, ev.GetTriggerArguments<TabActivatedArgs>());
                    break;
            }
        }

        private void ProcessHwndEvent(NNativeEventType nativeEvent, HwndArgs args)
        {
            if (_configService.IsDebugModeEnabled)
            {
                _logger.Debug?.Write($"ProcessEvent {nativeEvent}: {args.Hwnd} - {_driverService.GetAttribute<string>(args.TargetElement.GetNodeX(), UiNodeAttribute.Application)}");
            }

            lock (_hwndsList)
            {
                // WindowActivation and WindowForegroundGaining both move the handle to the front,
                // and WindowMinimize removes it.
                switch (nativeEvent)
                {

                    case NNativeEventType.WindowActivation:
                    case NNativeEventType.WindowForegroundGaining:
                        OnForegroundGained(args);
                        break;
                    case NNativeEventType.WindowMinimize:
                        OnWndMinimized(args);
                        break;
                }
            }

            // Listeners are called outside the lock. Only WindowActivation reaches the window
            // listeners; WindowForegroundGaining does not.
            NotifyListeners(nativeEvent, args);
            
            if (_configService.IsDebugModeEnabled)
            {
                // Logs the first five handles and a count of the rest. With 8 handles, it logs
                // five and then "and 3 more".
                _logger.Debug?.Write("ProcessedWndEvent: " + string.Join(", ", _hwndsList.Take(5)) + (_hwndsList.Count > 5 ? $" and {_hwndsList.Count - 5} more" : ""));
            }
        }

        private void ProcessWebctrlEvent(NNativeEventType nativeEvent, NativeTriggerBaseArgs args)
        {
            if (_configService.IsDebugModeEnabled)
            {
                _logger.Debug?.Write($"ProcessWebctrlEvent: {nativeEvent}: {args}");
            }

            if (nativeEvent == NNativeEventType.WebTabActivationAlt)
            {
                // The as-cast yields null if the arguments are not TabActivatedArgs, and that null
                // is passed on to the tab listeners.
                OnWebctrlTabActivated(args as TabActivatedArgs);
            }
        }

        private void OnForegroundGained(HwndArgs args)
        {
            IntPtr hwnd = args.Hwnd;

            // Removing before AddFirst keeps each handle in the list once. For example, activating
            // B in [A, B, C] gives [B, A, C], and an activation that makes the count 1001 drops
            // the last entry.
            _hwndsList.Remove(hwnd);
            _hwndsList.AddFirst(hwnd);

            if (_hwndsList.Count > MaxLength)
            {
                _hwndsList.RemoveLast();
            }
        }

        private void OnWndMinimized(HwndArgs args)
        {
            // A minimized window leaves the history until a later activation puts it back at the
            // front.
            _hwndsList.Remove(args.Hwnd);
        }

        private void OnWebctrlTabActivated(TabActivatedArgs args)
        {
            NotifyListeners(NNativeEventType.WebTabActivationAlt, args);
        }

        private void NotifyListeners(NNativeEventType nativeEvent, NativeTriggerBaseArgs args)
        {
            switch (nativeEvent)
            {
                case NNativeEventType.WindowActivation:
                    NotifyForegroundGained(args as HwndArgs);
                    break;
                case NNativeEventType.WebTabActivationAlt:
                    NotifyWebctrlTabActivated(args as TabActivatedArgs);
                    break;
            }
        }

        private void NotifyForegroundGained(HwndArgs args)
        {
            if(_activeWindowListeners.Count == 0)
            {
                return; // exit early because hwnd to process retrieval is expensive
            }

            var hwnd = args.Hwnd;
            var node = _driverService.GetFromWindowHandle(hwnd.ToInt32());
            
            // If the handle does not resolve to a node, no listener is told about the activation.
            if (node is null)
            {
                return;
            }

            string processName = _driverService.GetAttribute<string>(node, UiNodeAttribute.Application);
            
            // Each window listener receives the application attribute read from the node and the
            // raw handle.
            _activeWindowListeners.ForEach(l =>
            {
                l.Activated(processName, hwnd);
            });
        }

        private void NotifyWebctrlTabActivated(TabActivatedArgs args)
        {
            // Each tab listener receives the event arguments unchanged.
            _activeTabListeners.ForEach(l =>
            {
                l.TabActivated(args);
            });
        }
    }
}
