/*
 * Tracks nested busy scopes in begin order under one lock and turns the first one into busy UI on
 * a reference window. In that step it suspends keyboard events, takes a cached or new adorner
 * overlay for the window, hides native-hosted content, disables quick access items, taskbar thumb
 * buttons and ribbon hit testing, then shows a status overlay. The displayed status always follows
 * the last tracked scope. When the last scope is disposed, or the overlaid window closes, every
 * change is undone and keyboard events are restored. While suspended, Begin hands out scopes that
 * are not tracked.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Shell;
using System.Windows.Threading;
using System.Linq;
using System.Threading;
using ActiproSoftware.Windows.Controls.Ribbon;
using UiPath.Studio.App.Desktop;
using UiPath.Studio.App.Desktop.AttachedProperties;
using UiPath.Studio.App.Desktop.Controls;
using UiPath.Studio.App.Desktop.Extensions;
using UiPath.Studio.App.ViewModels;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.Accessibility;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Shared.MVVM.Commands.Interfaces;
using UiPath.Shared;

// ReSharper disable PossibleMultipleEnumeration

namespace UiPath.Studio.Shell.Services
{
    /// <summary>
    /// BusyService is responsible for showing a progress indicator animation, disabling the ribbon and the quick launch
    /// toolbar while there is a busy scope (e.g. executing a workflow or a debug session).
    /// </summary>
    public sealed class BusyService : IBusyService
    {
        /// <summary>
        /// Passed as the notification id on every screen reader announcement this service sends.
        /// </summary>
        internal const string ScreenReaderNotificationId = "EF690754-4201-4132-9CE1-7B9525A1AF83";

        /// <summary>
        /// Guards _scopes; UI setup in BeginInternal and teardown in ScopeDisposed and WindowClosed
        /// also run while holding it.
        /// </summary>
        private readonly object _lockSyncScopeObject = new object();
        /// <summary>
        /// Active scopes in begin order; the last entry is the one whose status is displayed, and
        /// an empty list means not busy.
        /// </summary>
        private readonly List<IBusyScope> _scopes = new List<IBusyScope>();

        /// <summary>
        /// Entries are Lazy so the factory, which subscribes to Closed and attaches an adorner,
        /// runs once for the stored entry; entries are dropped when the window closes or its
        /// adorner turns out to be on another layer.
        /// </summary>
        private readonly ConcurrentDictionary<Window, Lazy<OverlayInfo>> _windowOverlayCache = new ConcurrentDictionary<Window, Lazy<OverlayInfo>>();

        private readonly IDispatcherService _dispatcherService;
        private readonly ICommandManager _commandManager;
        private readonly IScreenReaderService _screenReaderService;
        private readonly IIntegrationTestSyncService _optionTestSync;
        /// <summary>
        /// Overlay of the window currently showing busy UI; set when the first scope begins and
        /// cleared when the UI is restored.
        /// </summary>
        private OverlayInfo _overlayInfo;

        /// <summary>
        /// While true, BeginInternal returns scopes that are never tracked, so they show no overlay
        /// and their disposal has no effect on this service.
        /// </summary>
        private bool _isSuspended;

        public BusyService(IDispatcherService dispatcherService, ICommandManager commandManager, IScreenReaderService screenReaderService, Func<IIntegrationTestSyncService> testSyncFactory)
        {
            _dispatcherService = dispatcherService;
            _commandManager = commandManager;
            _screenReaderService = screenReaderService;
            // The factory is called once here; the resulting object, when not null, is locked as
            // the first scope begins and unlocked in RestoreUi.
            _optionTestSync = testSyncFactory();

        }

        /// <summary>
        /// True while any tracked scope exists, so scopes handed out while suspended never count.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                lock (_lockSyncScopeObject)
                {
                    return _scopes.Any();
                }
            }
        }

        /// <summary>
        /// Raised only from UpdateStatus with setInStatusBar true, which happens when the last
        /// scope ends and the status is cleared.
        /// </summary>
        public event EventHandler<ProjectLoadStatusEventArgs> StatusChanged;

        /// <summary>
        /// Suspension is one flag, not a counter: disposing any returned handle clears it, even if
        /// another Suspend handle is still held.
        /// </summary>
        public IDisposable Suspend()
        {
            _isSuspended = true;

            return new Studio.App.Dispose.DisposableAction(() => _isSuspended = false);
        }

        public IBusyScope Begin(string status, CancellationTokenSource cts = null)
        {
            return BeginInternal(status, null, cts);
        }

        /// <summary>
        /// Explicit implementation for the message-only contract; forwards with no cancellation
        /// source.
        /// </summary>
        IDisposable IBusyService.Begin(string message) => Begin(message);

        public IBusyScope Begin(string status, string uiElementName, CancellationTokenSource cts = null)
        {
            return BeginInternal(status, uiElementName, cts);
        }

        /// <summary>
        /// The created scope observes no token; the given token only decides whether the close
        /// button of the current status overlay stays visible.
        /// </summary>
        public IBusyScope Begin(string status, string uiElementName, CancellationToken observedCancellationToken)
        {
            var busyScope = BeginInternal(status, uiElementName, null);

            // True only for a token other than None that matches a tracked scope's token; the new
            // scope holds None, so it never matches itself, e.g. passing the token of a scope
            // begun with a source keeps the close button, any other token hides it.
            var scopeWithSameToken = observedCancellationToken != CancellationToken.None && _scopes.Any(s => s.ObservedCancellationToken == observedCancellationToken);

            if (!scopeWithSameToken)
            {
                // Does nothing when no status overlay is shown.
                if (_overlayInfo?.StatusUiElement != null)
                {
                    _dispatcherService.Invoke(() => { _overlayInfo.StatusUiElement.ShowClose = false; }, dontWaitIfOnUiThread: true);
                }
            }

            return busyScope;
        }

        private IBusyScope BeginInternal(string status, string uiElementName, CancellationTokenSource cts)
        {
            // The returned scope gets no event subscriptions and the status is not set, so it
            // leaves the busy UI untouched.
            if (_isSuspended)
            {
                return new BusyScope(status);
            }

            // A null source yields CancellationToken.None, which the token-based Begin treats as
            // no token.
            var scope = new BusyScope(status, cts?.Token ?? CancellationToken.None);
            // Subscriptions are made before the scope joins the list so its later updates and
            // disposal reach this service.
            scope.Disposed += ScopeDisposed;
            scope.StatusUpdated += ScopeStatusUpdated;

            lock (_lockSyncScopeObject)
            {
                _scopes.Add(scope);

                // Only the change from zero to one scope builds the busy UI; nested scopes reuse
                // it and only change the displayed text.
                if (_scopes.Count == 1)
                {
                    try
                    {
                        // Locked here and unlocked in RestoreUi once the overlay is removed.
                        _optionTestSync?.Lock("BusyService");
                        _dispatcherService.Invoke(() =>
                            {
                                _commandManager.RequestSuspendKeyboardEvents();
                                EnsureMainUiElement(uiElementName, cts, scope);
                            },
                                DispatcherPriority.Send);
                    }
                    catch (Exception ex)
                    {
                        // A failure is traced and swallowed; the scope stays registered and is
                        // still returned, so disposing it still runs teardown.
                        ex.Trace();
                    }
                }
            }

            // Runs outside the lock; the text reaches the overlay and the screen reader but not
            // StatusChanged, because SetStatus passes setInStatusBar false.
            SetStatus(status);

            return scope;
        }

        private void EnsureMainUiElement(string uiElementName, CancellationTokenSource cts, IBusyScope scope)
        {
            // With no application or window list there is nothing to overlay, and _overlayInfo
            // keeps its previous value.
            if (Application.Current?.Windows == null)
            {
                return;
            }

            var appWindows = Application.Current.Windows.OfType<Window>().ToList();
            // Reference window preference: the active window, then a topmost one, then the first
            // listed.
            var refW = appWindows.FirstOrDefault(w => w.IsActive) ?? appWindows.FirstOrDefault(w => w.Topmost) ?? appWindows.FirstOrDefault();
            if (refW == null)
            {
                return;
            }

            _overlayInfo = GetOrCreateOverlay(refW, uiElementName);
            PrepareUi(_overlayInfo, cts, scope);
        }

        private OverlayInfo GetOrCreateOverlay(Window refW, string uiElementName)
        {
            // Set to false only inside the factory, so it stays true when the Lazy value already
            // existed.
            bool isValueFromCache = true;
            var overlayInfo = _windowOverlayCache.GetOrAdd(refW, w => new Lazy<OverlayInfo>(() =>
                {
                    w.Closed += WindowClosed;
                    var adorner = GetOrAddAdorner(w, uiElementName);
                    isValueFromCache = false;
                    return new OverlayInfo(w, adorner);
                })).Value;

            // If the cached adorner is not valid (belongs to another AdornerLayer), the adorner is invalidated from cache
            if (isValueFromCache && !IsAdornerValid(refW, overlayInfo.Adorner))
            {
                // Dropping the entry and unhooking Closed lets the recursive call run the factory
                // again, which resubscribes and attaches an adorner to the current layer; that
                // value is fresh, so recursion stops there.
                _windowOverlayCache.TryRemove(refW, out _);
                refW.Closed -= WindowClosed;
                return GetOrCreateOverlay(refW, uiElementName);
            }

            return overlayInfo;
        }

        /// <summary>
        /// Each disable step records on info what it changed, so RestoreUi re-enables exactly those
        /// items.
        /// </summary>
        private static void PrepareUi(OverlayInfo info, CancellationTokenSource cts, IBusyScope scope)
        {
            HideHwndHosts(info);
            DisableRibbonQuickLaunch(info);
            DisableTaskbarItems(info);

            DisableRibbonWindow(info);

            // The close button is shown only when a cancellation source was given.
            info.StatusUiElement = GetOverlayStatus(cts, scope);

            info.MainUiElement.AddStatusOverlay(info.StatusUiElement);
            EnsureAdornerIsTopMost(info);
        }

        private static void EnsureAdornerIsTopMost(OverlayInfo info)
        {
            var adornerLayer = info.Adorner.AdornerLayer;
            
            //Remove and add to ensure top position
            adornerLayer.Remove(info.Adorner);
            adornerLayer.Add(info.Adorner);

            // Forces layout and repaint so the re-added adorner is drawn at once.
            adornerLayer.Update();
            info.Adorner.UpdateLayout();
            adornerLayer.InvalidateVisual();
            info.Adorner.InvalidateVisual();
        }

        private static void HideHwndHosts(OverlayInfo info)
        {
            // HwndHost content is drawn by a separate native window that a WPF adorner cannot
            // cover, so visible hosts are hidden and remembered.
            var hiddenHosts = new List<HwndHost>();
            foreach (var hwndHost in info.Adorner.AdornedElement.GetChildren<HwndHost>(h => h.IsVisible))
            {
                hwndHost.Visibility = Visibility.Hidden;
                hiddenHosts.Add(hwndHost);
            }

            info.HwndHosts = hiddenHosts;
        }

        private static void ShowHwndHosts(OverlayInfo info)
        {
            var hiddenHosts = info?.HwndHosts;
            if (hiddenHosts == null)
            {
                return;
            }

            // Only hosts still hidden are shown again, so a host collapsed meanwhile stays
            // collapsed.
            foreach (var hwndHost in hiddenHosts.Where(h => h.Visibility == Visibility.Hidden))
            {
                hwndHost.Visibility = Visibility.Visible;
            }

            info.HwndHosts = null;
        }

        private static void DisableRibbonQuickLaunch(OverlayInfo info)
        {
            var ribbon = info.Window.GetFirstChildOfType<Ribbon>();
            var disabledItems = new List<UIElement>();

            if (ribbon != null)
            {
                // Only items enabled and visible are disabled and recorded, so items already
                // disabled stay disabled after restore.
                foreach (var item in ribbon.QuickAccessToolBarItems.Where(i => i.IsEnabled && i.IsVisible))
                {
                    disabledItems.Add(item);
                    item.IsEnabled = false;
                }

                ribbon.IsQuickAccessToolBarCustomizeButtonVisible = false;
            }

            info.QuickLaunchItems = disabledItems;
        }

        private static void EnableRibbonQuickLaunch(OverlayInfo info)
        {
            var disabledItems = info?.QuickLaunchItems;
            if (disabledItems == null)
            {
                return;
            }

            foreach (var item in disabledItems)
            {
                item.IsEnabled = true;
            }

            var ribbon = info.Window.GetFirstChildOfType<Ribbon>();
            if (ribbon != null)
            {
                ribbon.IsQuickAccessToolBarCustomizeButtonVisible = true;
            }

            info.QuickLaunchItems = null;
        }

        private static void DisableRibbonWindow(OverlayInfo info)
        {
            // Only ribbon windows get the busy attached property and lose ribbon hit testing;
            // other windows rely on the adorner alone.
            if (info.Window is RibbonWindow ribbonWindow)
            {
                RibbonAttachedProperty.SetIsBusy(ribbonWindow, true);

                var ribbon = info.Window.GetFirstChildOfType<Ribbon>();

                if (ribbon != null)
                {
                    ribbon.IsHitTestVisible = false;
                }
            }
        }

        private static void EnableRibbonWindow(OverlayInfo info)
        {
            if (info.Window is RibbonWindow ribbonWindow)
            {
                RibbonAttachedProperty.SetIsBusy(ribbonWindow, false);

                var ribbon = info.Window.GetFirstChildOfType<Ribbon>();

                if (ribbon != null)
                {
                    ribbon.IsHitTestVisible = true;
                }
            }
        }
        
        private static void DisableTaskbarItems(OverlayInfo info)
        {
            // Without taskbar info or thumb buttons TaskbarItems is left as is, null after a
            // restore, which EnableTaskbarItems treats as nothing to undo.
            var buttonItems = info.Window.TaskbarItemInfo?.ThumbButtonInfos?.OfType<ThumbButtonInfo>();

            if (buttonItems == null)
            {
                return;
            }

            var disabledItems = new List<ThumbButtonInfo>();
            foreach (var thumbButtonInfo in buttonItems.Where(i => i.IsEnabled))
            {
                disabledItems.Add(thumbButtonInfo);
                thumbButtonInfo.IsEnabled = false;
            }

            info.TaskbarItems = disabledItems;
        }

        private static void EnableTaskbarItems(OverlayInfo info)
        {
            var disabledItems = info?.TaskbarItems;
            if (disabledItems == null)
            {
                return;
            }

            foreach (var thumbButtonInfo in disabledItems)
            {
                thumbButtonInfo.IsEnabled = true;
            }

            info.TaskbarItems = null;
        }

        private void WindowClosed(object sender, EventArgs e)
        {
            if (!(sender is Window window))
            {
                return;
            }

            // Any closed window is unhooked and removed from the cache, even one not showing busy
            // UI.
            window.Closed -= WindowClosed;
            _windowOverlayCache.TryRemove(window, out _);

            // Only the window currently showing the overlay ends the scopes.
            if (_overlayInfo?.Window != window)
            {
                return;
            }

            lock (_lockSyncScopeObject)
            {
                RestoreUi(_overlayInfo);

                // Cleared before the scopes are disposed so ScopeDisposed, run from each Dispose,
                // does not call RestoreUi again; after the last scope it restores keyboard events
                // and clears the status.
                _overlayInfo = null;

                // A copy is iterated because each Dispose removes its scope through ScopeDisposed
                // on this thread, re-entering the same lock.
                foreach (var scope in _scopes.ToList())
                {
                    scope.Dispose();
                }

                if (_scopes.Count > 0)
                {
                    _commandManager.RequestRestoreKeyboardEvents();
                }

                _scopes.Clear();
            }
        }

        /// <summary>
        /// Only the most recently begun scope drives the displayed text; an older scope keeps its
        /// new text and it is shown when newer scopes end.
        /// </summary>
        private void ScopeStatusUpdated(object sender, string e)
        {
            lock (_lockSyncScopeObject)
            {
                if (_scopes.LastOrDefault() != sender)
                {
                    return;
                }
            }

            SetStatus(e);
        }

        private void ScopeDisposed(object sender, EventArgs e)
        {
            var scope = sender as IBusyScope;

            lock (_lockSyncScopeObject)
            {
                // False for a repeated Dispose or a scope already removed, so teardown runs once
                // per scope.
                if (!_scopes.Remove(scope))
                {
                    return;
                }

                if (scope is BusyScope busyScope)
                {
                    busyScope.StatusUpdated -= ScopeStatusUpdated;
                    busyScope.Disposed -= ScopeDisposed;
                }

                // Scopes may end out of order; with A, B, C active, disposing B keeps C's text,
                // and disposing C then shows A's.
                scope = _scopes.LastOrDefault();

                if (scope != null)
                {
                    SetStatus(scope.Status);
                }
                else
                {
                    if (_overlayInfo != null)
                    {
                        RestoreUi(_overlayInfo);
                    }

                    _overlayInfo = null;

                    // Pairs with RequestSuspendKeyboardEvents issued when the first scope began.
                    _commandManager.RequestRestoreKeyboardEvents();

                    // Unlike SetStatus, this also raises StatusChanged, so the status bar is
                    // cleared when the last scope ends.
                    UpdateStatus(string.Empty);
                }
            }
        }

        private void RestoreUi(OverlayInfo info)
        {
            // Undoes PrepareUi on the UI thread using the items recorded in info.
            _dispatcherService.Invoke(
                () =>
                {
                    info.MainUiElement.RemoveStatusOverlay();

                    info.StatusUiElement = null;

                    ShowHwndHosts(info);

                    EnableRibbonQuickLaunch(info);
                    EnableTaskbarItems(info);
                    EnableRibbonWindow(info);

                    _optionTestSync?.Unlock("BusyService");
                },
                dontWaitIfOnUiThread: true);
        }

        private static BusyAdorner GetOrAddAdorner(Window refW, string uiElementName)
        {
            // The window must contain an AdornerDecorator; its layer hosts the busy adorner.
            var decorator = refW.GetFirstChildOfType<AdornerDecorator>();
            var layer = decorator.AdornerLayer;

            UIElement adornedElement = null;
            if (uiElementName != null)
            {
                // A named element is tried first; if the name is null or not found, the ribbon's
                // parent, then the decorator's child, then the decorator itself is adorned.
                adornedElement = decorator.GetFirstChildOfType<FrameworkElement>(elem => elem.Name == uiElementName);
            }

            if (adornedElement == null)
            {
                adornedElement = decorator.GetFirstChildOfType<Ribbon>()?.Parent as UIElement ?? decorator.Child ?? decorator;
            }

            // An existing BusyAdorner on that element is reused, so repeated lookups never stack
            // overlays.
            var busyAdorner = layer.GetAdorners(adornedElement)?.OfType<BusyAdorner>().FirstOrDefault();
            if (busyAdorner == null)
            {
                busyAdorner = new BusyAdorner(layer, adornedElement);
                layer.Add(busyAdorner);
            }

            return busyAdorner;
        }

        private static bool IsAdornerValid(Window refW, BusyAdorner adorner)
        {
            var decorator = refW.GetFirstChildOfType<AdornerDecorator>();
            // A cached adorner is stale once the window's decorator reports a different layer.
            return Equals(adorner.AdornerLayer, decorator.AdornerLayer);
        }

        private static BusyOverlayStatus GetOverlayStatus(CancellationTokenSource cts, IBusyScope scope)
        {
            var ui = new BusyOverlayStatus
                     {
                         Scope = scope,
                         CancelSource = cts,
                         ShowClose = cts != null
                     };

            return ui;
        }

        /// <summary>
        /// Overlay text is set only while the status element is visible, StatusChanged only when
        /// setInStatusBar is true, and the screen reader gets every text at the given priority.
        /// </summary>
        private void UpdateStatus(string status, bool setInStatusBar = true, ScreenReaderNotificationPriority screenReaderPriority = ScreenReaderNotificationPriority.Low)
        {
            _dispatcherService.Invoke(
                () =>
                {
                    var statusUi = _overlayInfo?.StatusUiElement;
                    if (statusUi != null && statusUi.IsVisible)
                    {
                        statusUi.StatusText = status;
                    }
                },
                dontWaitIfOnUiThread: true);

            if (setInStatusBar)
            {
                StatusChanged?.Invoke(this, new ProjectLoadStatusEventArgs(status));
            }

            _screenReaderService.SendNotification(status, screenReaderPriority, ScreenReaderNotificationId);
        }

        /// <summary>
        /// Updates the overlay and screen reader only; uiaHighPrio sends the announcement at high
        /// priority.
        /// </summary>
        public void SetStatus(string status, bool uiaHighPrio = false)
        {
            UpdateStatus(status, false, uiaHighPrio ? ScreenReaderNotificationPriority.High : ScreenReaderNotificationPriority.Low);
        }

        /// <summary>
        /// Per-window record of the adorner and of every item PrepareUi disabled, read by
        /// RestoreUi.
        /// </summary>
        private sealed class OverlayInfo
        {
            private IEnumerable<HwndHost> _hiddenHwndHosts;
            private IEnumerable<UIElement> _ribbonQuickLaunchItems;
            private IEnumerable<ThumbButtonInfo> _taskbarItems;

            public BusyAdorner Adorner { get; }

            public BusyOverlay MainUiElement { get; }

            public Window Window { get; }

            public BusyOverlayStatus StatusUiElement { get; set; }

            public IEnumerable<HwndHost> HwndHosts
            {
                get => _hiddenHwndHosts;
                // Setters copy the sequence into a list, so the recorded items are fixed at
                // assignment and deferred queries are not run again.
                set => _hiddenHwndHosts = value?.ToList();
            }

            public IEnumerable<UIElement> QuickLaunchItems
            {
                get => _ribbonQuickLaunchItems;
                set => _ribbonQuickLaunchItems = value?.ToList();
            }

            public IEnumerable<ThumbButtonInfo> TaskbarItems
            {
                get => _taskbarItems;
                set => _taskbarItems = value?.ToList();
            }

            public OverlayInfo(Window window, BusyAdorner adorner)
            {
                Window = window;
                Adorner = adorner;
                MainUiElement = adorner.BusyOverlay;
            }
        }
    }
}
