using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.Desktop.Controls
{
    /// <summary>
    /// The veil laid over a window while the studio is busy: it takes the mouse, and shows the
    /// status of the busy work in its middle.
    /// </summary>
    public class BusyOverlay : Grid
    {
        public BusyOverlay()
        {
            Background = new SolidColorBrush(Color.FromArgb(0x60, 0xFF, 0xFF, 0xFF));
        }

        /// <summary>Shows the status; one already shown stays once.</summary>
        public void AddStatusOverlay(BusyOverlayStatus status)
        {
            if (!Children.Contains(status))
            {
                (status.Parent as Panel)?.Children.Remove(status);
                Children.Add(status);
            }
        }

        public void RemoveStatusOverlay()
        {
            foreach (var status in Children.OfType<BusyOverlayStatus>().ToList())
            {
                Children.Remove(status);
            }
        }
    }

    /// <summary>
    /// The status of a busy scope: its text, kept as the scope changes it, and a button that
    /// cancels the work where it can be cancelled.
    /// </summary>
    public class BusyOverlayStatus : StackPanel
    {
        private readonly TextBlock _text = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(4) };
        private readonly Button _close = new Button { Content = "Cancel", HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(4) };
        private IBusyScope _scope;

        public BusyOverlayStatus()
        {
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
            Children.Add(_text);
            Children.Add(_close);
            _close.Click += (_, _) => CancelSource?.Cancel();
            ShowClose = false;
        }

        public IBusyScope Scope
        {
            get => _scope;
            set
            {
                if (_scope != null)
                {
                    _scope.StatusUpdated -= OnStatusUpdated;
                }

                _scope = value;
                if (_scope != null)
                {
                    _scope.StatusUpdated += OnStatusUpdated;
                }

                _text.Text = _scope?.Status;
            }
        }

        public CancellationTokenSource CancelSource { get; set; }

        /// <summary>The status text shown.</summary>
        public string StatusText
        {
            get => _text.Text;
            set => _text.Text = value;
        }

        public bool ShowClose
        {
            get => _close.Visibility == Visibility.Visible;
            set => _close.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnStatusUpdated(object sender, string status)
        {
            if (Dispatcher.CheckAccess())
            {
                _text.Text = status;
            }
            else
            {
                Dispatcher.BeginInvoke(new System.Action(() => _text.Text = status));
            }
        }
    }

    /// <summary>The adorner that lays a busy overlay over the whole of the element it adorns.</summary>
    public class BusyAdorner : Adorner
    {
        public BusyAdorner(AdornerLayer adornerLayer, UIElement adornedElement) : base(adornedElement)
        {
            AdornerLayer = adornerLayer;
            BusyOverlay = new BusyOverlay();
            AddVisualChild(BusyOverlay);
        }

        public AdornerLayer AdornerLayer { get; }

        public BusyOverlay BusyOverlay { get; }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => BusyOverlay;

        protected override Size MeasureOverride(Size constraint)
        {
            BusyOverlay.Measure(AdornedElement.RenderSize);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            BusyOverlay.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
