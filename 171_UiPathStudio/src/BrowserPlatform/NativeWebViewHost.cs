using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace UiPath.Studio.BrowserPlatform
{
    /// <summary>
    /// Attaches a native <see cref="IBrowserControl"/> into a host panel and owns its
    /// two-stage reveal: the control is created hidden, mounted first, and only made
    /// visible once mounted *and* its document has painted
    /// (<see cref="NotifyContentReady"/>) — so it never flashes a stale element before
    /// revealing the themed content.
    /// </summary>
    public sealed class NativeWebViewHost : IDisposable
    {
        private readonly FrameworkElement _panel;
        private readonly Panel _container;
        private readonly IBrowserControl _browser;
        private readonly Action? _onMounted;
        private readonly Dispatcher _dispatcher;
        private bool _hostMounted;
        private bool _contentReady;
        private bool _shown;
        private bool _disposed;

        /// <param name="panel">the panel whose load/visibility signals the mount.</param>
        /// <param name="container">the panel that actually holds the control as a child.</param>
        /// <param name="browser">
        /// the portable control to manage. Its concrete type is decided by whoever produced
        /// it; this host only drives the attach/reveal/dispose lifecycle.
        /// </param>
        /// <param name="onMounted">invoked once the control has actually been attached.</param>
        public NativeWebViewHost(FrameworkElement panel, Panel container, IBrowserControl browser, Action? onMounted = null)
        {
            _panel = panel ?? throw new ArgumentNullException(nameof(panel));
            _container = container ?? throw new ArgumentNullException(nameof(container));
            _browser = browser ?? throw new ArgumentNullException(nameof(browser));
            _onMounted = onMounted;
            _dispatcher = panel.Dispatcher;
            // Created hidden so nothing shows until both mount and content-ready have happened;
            // only Reveal makes it visible.
            _browser.Visibility = Visibility.Hidden;
            _panel.Loaded += OnPanelLoaded;
            _panel.IsVisibleChanged += OnPanelIsVisibleChanged;
            // Loaded may already have fired before this constructor ran, so the mount is attempted
            // directly here as well.
            if (_panel.IsLoaded && _panel.IsVisible)
            {
                MountWhenVisible();
            }
        }

        /// <summary>Signals that the usable content has painted (stage two of reveal).</summary>
        public void NotifyContentReady()
        {
            if (_disposed)
            {
                return;
            }

            _contentReady = true;
            TryReveal();
        }

        private void OnPanelLoaded(object sender, RoutedEventArgs e)
        {
            MountWhenVisible();
        }

        private void OnPanelIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is true)
            {
                MountWhenVisible();
            }
        }

        private void MountWhenVisible()
        {
            // Mounting happens at most once; _hostMounted is set before the deferred insert, so
            // repeated Loaded or visibility events never queue a second one.
            if (_disposed || _hostMounted || !_panel.IsVisible)
            {
                return;
            }

            _hostMounted = true;
            // The insert is deferred at Background priority, which runs after pending layout and
            // render work on the panel's dispatcher.
            _dispatcher.BeginInvoke(() =>
            {
                // Dispose may run between scheduling and execution; a disposed host must not
                // attach the control.
                if (_disposed)
                {
                    return;
                }

                // Inserted at index 0 so any other children of the container draw above the
                // browser.
                if (!_container.Children.Contains(_browser.HostElement))
                {
                    _container.Children.Insert(0, _browser.HostElement);
                }

                _onMounted?.Invoke();
                TryReveal();
            }, DispatcherPriority.Background);
        }

        /// <summary>
        /// Reveals once the content has painted (<see cref="_contentReady"/>),
        /// the control is mounted (<see cref="_hostMounted"/>), and the container
        /// has real geometry — the mount can race the first layout pass.
        /// </summary>
        private void TryReveal()
        {
            // Both stages are required in either order: whichever of NotifyContentReady or the
            // mount callback arrives last performs the reveal.
            if (_disposed || _shown || !_contentReady || !_hostMounted)
            {
                return;
            }

            if (_container.ActualWidth <= 0 || _container.ActualHeight <= 0)
            {
                // Removing before adding keeps at most one subscription when TryReveal runs
                // repeatedly before the container has a size.
                _container.SizeChanged -= OnContainerSizeChangedForReveal;
                _container.SizeChanged += OnContainerSizeChangedForReveal;
                return;
            }

            Reveal();
        }

        private void Reveal()
        {
            _shown = true;
            _browser.Visibility = Visibility.Visible;
        }

        private void OnContainerSizeChangedForReveal(object sender, SizeChangedEventArgs e)
        {
            // A size change that still leaves a zero dimension keeps waiting, and the handler
            // stays attached.
            if (_container.ActualWidth <= 0 || _container.ActualHeight <= 0)
            {
                return;
            }

            _container.SizeChanged -= OnContainerSizeChangedForReveal;
            TryReveal();
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _panel.Loaded -= OnPanelLoaded;
            _panel.IsVisibleChanged -= OnPanelIsVisibleChanged;
            // Dispose detaches only event handlers; the browser control is not disposed or removed
            // here.
            _container.SizeChanged -= OnContainerSizeChangedForReveal;
        }
    }
}
