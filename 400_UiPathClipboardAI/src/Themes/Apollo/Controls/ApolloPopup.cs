/*
 * Opens a popup after a delay and keeps it following its placement target while it is open.
 * Setting IsOpenedWithDelay to true starts a timer of Delay milliseconds; when the timer fires,
 * the popup opens if the flag is still set and the target is visible. Setting the flag to false
 * closes the popup at once. While open, the popup listens for its target's window moving or
 * resizing and for an enclosing scroll viewer scrolling. Each of these events closes the popup if
 * the target has scrolled out of view, or forces WPF to reposition it and picks again the side of
 * the target it sits on.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using UiPath.Shared.Recorder.Design.Extensions;

namespace UiPath.ClipboardAI.Themes.Apollo.Controls
{
    internal class ApolloPopup: Popup
    {
        private Window _parentWindow;
        private ScrollViewer _parentScrollViewer;
        /// <summary>
        /// Placement as it was at the first opening. Later openings restore it, because
        /// ComputeActualPlacement overwrites Placement with the flipped side.
        /// </summary>
        private PlacementMode? _preferredPlacementMode;

        /// <summary>
        /// Time in milliseconds between IsOpenedWithDelay turning true and the popup opening;
        /// defaults to 1000.
        /// </summary>
        public static readonly DependencyProperty DelayProperty =
            DependencyProperty.Register(nameof(Delay), typeof(int), typeof(ApolloPopup), new PropertyMetadata(1000));
        
        
        public static readonly DependencyProperty IsOpenedWithDelayProperty =
            DependencyProperty.Register(nameof(IsOpenedWithDelay), typeof(bool), typeof(ApolloPopup),
                                        new PropertyMetadata(false, IsOpenedWithDelayChanged));

        public int Delay
        {
            get { return (int)GetValue(DelayProperty); }
            set { SetValue(DelayProperty, value); }
        }
        
        public bool IsOpenedWithDelay
        {
            get { return (bool)GetValue(IsOpenedWithDelayProperty); }
            set { SetValue(IsOpenedWithDelayProperty, value); }
        }

        /// <summary>
        /// Restores or records the preferred placement before the base open, then starts tracking
        /// the window and scroll viewer and picks the actual side.
        /// </summary>
        protected override void OnOpened(EventArgs e)
        {
            if (_preferredPlacementMode.HasValue)
            {
                Placement = _preferredPlacementMode.Value;
            }
            else
            {
                // First opening: remember the placement the caller set.
                _preferredPlacementMode = Placement;
            }
            
            base.OnOpened(e);
            SubscribeToEvents();
            ComputeActualPlacement();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Detaches the handlers attached in OnOpened, so moves and scrolls while closed do
            // nothing and reopening does not attach them twice.
            UnsubscribeFromEvents();
        }

        private void SubscribeToEvents()
        {
            // Without a window nothing is attached, not even the scroll viewer handler.
            var parentWindow = GetParentWindow();
            if (parentWindow == null)
            {
                return;
            }
            parentWindow.LocationChanged += WindowOnLocationChanged;
            parentWindow.SizeChanged += WindowOnSizeChanged;
            var parentScroll = GetParentScrollViewer();
            if (parentScroll == null)
            {
                return;
            }
            parentScroll.ScrollChanged += ParentScrollViewerOnScrollChanged;
        }

        private void UnsubscribeFromEvents()
        {
            var parentWindow = GetParentWindow();
            if (parentWindow == null)
            {
                return;
            }

            parentWindow.LocationChanged -= WindowOnLocationChanged;
            parentWindow.SizeChanged -= WindowOnSizeChanged;
            
            var parentScroll = GetParentScrollViewer();
            if (parentScroll == null)
            {
                return;
            }
            parentScroll.ScrollChanged -= ParentScrollViewerOnScrollChanged;
        }

        private void WindowOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdatePopupPosition();
        }

        private void WindowOnLocationChanged(object sender, EventArgs e)
        {
            UpdatePopupPosition();
        }
        
        private void ParentScrollViewerOnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdatePopupPosition();
        }

        private void UpdatePopupPosition()
        {
            // A target scrolled out of the viewport closes the popup through the IsOpenedWithDelay
            // change handler, which sets IsOpen to false.
            if (!IsTargetUserVisible())
            {
                IsOpenedWithDelay = false;
                return;
            }
            if (!IsOpen)
            {
                return;
            }
            // Changing HorizontalOffset and putting it back makes WPF recompute the popup's screen
            // position. Setting the property locally replaces any binding on it, so the binding
            // expression is captured first.
            var expression = BindingOperations.GetBindingExpressionBase(this, HorizontalOffsetProperty);
            var offset = HorizontalOffset;
            HorizontalOffset = offset + 1;
            HorizontalOffset = offset;
            
            // keep the binding
            if (expression != null)
            {
                SetBinding(HorizontalOffsetProperty, expression.ParentBindingBase);
            }

            ComputeActualPlacement();
        }

        private static void IsOpenedWithDelayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var popup = (ApolloPopup)d;
            // Each true value starts a fresh one-shot timer. The tick checks the flag again, so a
            // popup cancelled during the delay stays closed.
            if (true.Equals(e.NewValue))
            {
                var timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromMilliseconds(popup.Delay);
                timer.Tick += (_, _) =>
                {
                    timer.Stop();
                    if (popup.IsOpenedWithDelay && popup.PlacementTarget.IsVisible)
                    {
                        popup.IsOpen = true;
                    }
                };
                timer.Start();
            }
            else
            {
                popup.IsOpen = false;
            }
        }

        private bool IsTargetUserVisible()
        {
            var scrollViewer = GetParentScrollViewer();
            if (scrollViewer == null)
            {
                return true;
            }

            // The target must be a FrameworkElement here. Its bounds are mapped into scroll viewer
            // coordinates.
            var target = (FrameworkElement)PlacementTarget;
            if (!target.IsVisible)
            {
                return false;
            }
            
            var transform = target.TransformToAncestor(scrollViewer);
            var elementRect = transform.TransformBounds(new Rect(0, 0, target.ActualWidth, target.ActualHeight));
            var parentRect = new Rect(0, 0, scrollViewer.ActualWidth, scrollViewer.ActualHeight);
            // Counts as visible when either the top-left or the bottom-right corner is inside the
            // viewer, so a target only partly scrolled out keeps its popup.
            return parentRect.Contains(elementRect.TopLeft) || parentRect.Contains(elementRect.BottomRight);
        }

        /// <summary>
        /// Gives the offset of the target's centre from the child's centre, in child coordinates.
        /// Placement is flipped only within its own axis: Left/Right by the sign of X, Top/Bottom
        /// by the sign of Y.
        /// </summary>
        private void ComputeActualPlacement()
        {
            // Nothing to place while the child is hidden or collapsed.
            if (Child.Visibility != Visibility.Visible)
            {
                return;
            }
            var target = (FrameworkElement)PlacementTarget;
            // Example: target origin at (200, 0) in child coordinates, target 40 wide, child 100
            // wide gives X = 200 + 20 - 50 = 170. That is positive, so a Left or Right placement
            // becomes Left.
            var targetPosition = target.TranslatePoint(new Point(0, 0), Child);
            targetPosition.X += target.ActualWidth / 2 - ((FrameworkElement)Child).ActualWidth / 2;
            targetPosition.Y += target.ActualHeight / 2 - ((FrameworkElement)Child).ActualHeight / 2;

            if (Placement is PlacementMode.Right or PlacementMode.Left)
            {
                Placement = targetPosition.X > 0 ? PlacementMode.Left : PlacementMode.Right;
            }

            // Runs only when the first branch did not apply, since that branch leaves Left or
            // Right. Other modes, such as Mouse or Center, are never changed.
            if (Placement is PlacementMode.Top or PlacementMode.Bottom)
            {
                Placement = targetPosition.Y > 0 ? PlacementMode.Top : PlacementMode.Bottom;
            }
        }

        private Window GetParentWindow()
        {
            // ReSharper disable once ConvertIfStatementToReturnStatement
            // ReSharper disable once ConvertIfStatementToNullCoalescingExpression
            if (_parentWindow == null)
            {
                // Looked up once and cached; a null result is looked up again on the next call.
                // GetParentScrollViewer caches the same way.
                _parentWindow = PlacementTarget as Window ?? PlacementTarget.GetParent<Window>();
            }

            return _parentWindow;
        }
        
        private ScrollViewer GetParentScrollViewer()
        {
            // ReSharper disable once ConvertIfStatementToReturnStatement
            // ReSharper disable once ConvertIfStatementToNullCoalescingExpression
            if (_parentScrollViewer == null)
            {
                _parentScrollViewer = PlacementTarget as ScrollViewer ?? PlacementTarget.GetParent<ScrollViewer>();
            }

            return _parentScrollViewer;
        }
    }
}
