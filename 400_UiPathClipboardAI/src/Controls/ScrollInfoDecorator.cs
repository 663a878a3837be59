/*
 * Wraps another IScrollInfo so that scrolling is animated. Every offset request is routed into one
 * of two double dependency properties that get animated, and each change of those properties
 * passes the current value to the wrapped instance's SetHorizontalOffset or SetVerticalOffset.
 * Relative moves (line, wheel, page) are computed from a stored target offset rather than the live
 * one, clamped to the owner's scrollable range and eased over 300 ms, while absolute Set calls
 * jump at once. Sizes, extents and current offsets are read straight from the wrapped instance,
 * and MakeVisible hands off to it and then resyncs the targets after layout.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace UiPath.ClipboardAI.Controls;

/// <summary>
/// Derives from UIElement so it can own dependency properties and run BeginAnimation on them.
/// </summary>
internal class ScrollInfoDecorator : UIElement, IScrollInfo
{
    /// <summary>
    /// Offset change per line step and per wheel notch, in the same units as the wrapped instance's
    /// offsets.
    /// </summary>
    private const double ScrollLineDelta = 16.0;
    private const double MouseWheelDelta = 48.0;
    
    internal static readonly DependencyProperty VerticalScrollOffsetProperty;
    internal static readonly DependencyProperty HorizontalScrollOffsetProperty;
    
    private readonly IScrollInfo _decoratedScrollInfo;
    
    /// <summary>
    /// Target offsets of the latest request. While an animation runs they are ahead of the animated
    /// properties, so repeated relative scrolls add up from the target instead of from a
    /// mid-animation position.
    /// </summary>
    private double _computedVerticalOffset;
    private double _computedHorizontalOffset;

    public ScrollInfoDecorator(IScrollInfo decoratedScrollInfo)
    {
        _decoratedScrollInfo = decoratedScrollInfo;
    }

    internal double VerticalScrollOffset
    {
        get => (double)GetValue(VerticalScrollOffsetProperty);
        set => SetValue(VerticalScrollOffsetProperty, value);
    }

    internal double HorizontalScrollOffset
    {
        get => (double)GetValue(HorizontalScrollOffsetProperty);
        set => SetValue(HorizontalScrollOffsetProperty, value);
    }

    static ScrollInfoDecorator()
    {
        VerticalScrollOffsetProperty = DependencyProperty.Register(
                nameof(VerticalScrollOffset),
                typeof(double),
                typeof(ScrollInfoDecorator),
                new PropertyMetadata(0.0, OnVerticalScrollOffsetChanged));

        HorizontalScrollOffsetProperty = DependencyProperty.Register(
            nameof(HorizontalScrollOffset),
            typeof(double),
            typeof(ScrollInfoDecorator),
            new PropertyMetadata(0.0, OnHorizontalScrollOffsetChanged));
    }

    #region IScrollInfo members

    public bool CanVerticallyScroll
    {
        get => _decoratedScrollInfo.CanVerticallyScroll;
        set => _decoratedScrollInfo.CanVerticallyScroll = value;
    }

    public bool CanHorizontallyScroll
    {
        get => _decoratedScrollInfo.CanHorizontallyScroll;
        set => _decoratedScrollInfo.CanHorizontallyScroll = value;
    }

    public double ExtentWidth
    {
        get => _decoratedScrollInfo.ExtentWidth;
    }

    public double ExtentHeight
    {
        get => _decoratedScrollInfo.ExtentHeight;
    }

    public double ViewportWidth
    {
        get => _decoratedScrollInfo.ViewportWidth;
    }

    public double ViewportHeight
    {
        get => _decoratedScrollInfo.ViewportHeight;
    }

    public double HorizontalOffset
    {
        get => _decoratedScrollInfo.HorizontalOffset;
    }

    public double VerticalOffset
    {
        get => _decoratedScrollInfo.VerticalOffset;
    }

    public ScrollViewer ScrollOwner
    {
        get => _decoratedScrollInfo.ScrollOwner;
        set => _decoratedScrollInfo.ScrollOwner = value;
    }

    public void SetHorizontalOffset(double offset)
    {
        _computedHorizontalOffset = offset;
        // A zero duration puts the only key frame at time 0, so the property jumps to the offset,
        // and the animation then holds that value.
        Animate(HorizontalScrollOffsetProperty, offset, 0);
    }

    public void SetVerticalOffset(double offset)
    {
        _computedVerticalOffset = offset;
        Animate(VerticalScrollOffsetProperty, offset, 0);
    }

    public Rect MakeVisible(Visual visual, Rect rectangle)
    {
        var result = _decoratedScrollInfo.MakeVisible(visual, rectangle);
        // The wrapped instance moves its own offset; once layout has applied it, adopt that offset
        // as the new starting point for relative scrolls.
        Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(SyncOffsetsFromDecorated));
        return result;
    }

    private void SyncOffsetsFromDecorated()
    {
        // With the 0.1 tolerance, only a real difference between the wrapped offset and the
        // animated property causes a snap.
        if (Math.Abs(VerticalOffset - VerticalScrollOffset) > 0.1)
        {
            SetVerticalOffset(VerticalOffset);
        }

        if (Math.Abs(HorizontalOffset - HorizontalScrollOffset) > 0.1)
        {
            SetHorizontalOffset(HorizontalOffset);
        }
    }

    public void LineUp()
    {
        VerticalScroll(_computedVerticalOffset - ScrollLineDelta);
    }

    public void LineDown()
    {
        VerticalScroll(_computedVerticalOffset + ScrollLineDelta);
    }

    public void LineLeft()
    {
        HorizontalScroll(_computedHorizontalOffset - ScrollLineDelta);
    }

    public void LineRight()
    {
        HorizontalScroll(_computedHorizontalOffset + ScrollLineDelta);
    }

    public void MouseWheelUp()
    {
        VerticalScroll(_computedVerticalOffset - MouseWheelDelta);
    }

    public void MouseWheelDown()
    {
        VerticalScroll(_computedVerticalOffset + MouseWheelDelta);
    }

    public void MouseWheelLeft()
    {
        HorizontalScroll(_computedHorizontalOffset - MouseWheelDelta);
    }

    public void MouseWheelRight()
    {
        HorizontalScroll(_computedHorizontalOffset + MouseWheelDelta);
    }

    public void PageUp()
    {
        // Page steps move by one viewport: PageDown from a target of 100 with a viewport height of
        // 300 aims at 400 before clamping.
        VerticalScroll(_computedVerticalOffset - ViewportHeight);
    }

    public void PageDown()
    {
        VerticalScroll(_computedVerticalOffset + ViewportHeight);
    }

    public void PageLeft()
    {
        HorizontalScroll(_computedHorizontalOffset - ViewportWidth);
    }

    public void PageRight()
    {
        HorizontalScroll(_computedHorizontalOffset + ViewportWidth);
    }
    #endregion
    
    public IScrollInfo GetDecoratedScrollInfo()
    {
        return _decoratedScrollInfo;
    }

    private void Animate(DependencyProperty property, double targetValue, int duration = 300)
    {
        // One spline key frame at the end time, where KeySpline (0.5,0,0.5,1) eases in and out.
        // With no From value, the animation starts from the property's current value, even if that
        // value is mid-animation.
        var animation = new DoubleAnimationUsingKeyFrames();
        animation.Duration = TimeSpan.FromMilliseconds(duration);
        animation.KeyFrames.Add(
            new SplineDoubleKeyFrame(targetValue,
                KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(duration))
                , new KeySpline(0.5, 0, 0.5, 1)));
        BeginAnimation(property, animation);
    }

    private void VerticalScroll(double val)
    {
        // Example: target 100, ScrollableHeight 120. MouseWheelDown asks for 148, which is clamped
        // to 120; the difference of 20 exceeds 0.1, so it animates to 120. A second MouseWheelDown
        // clamps 168 to 120 again, the difference is 0, and it returns without restarting the
        // animation.
        if (Math.Abs(_computedVerticalOffset - ValidateVerticalOffset(val)) <= 0.1)
        {
            return;
        }

        _computedVerticalOffset = ValidateVerticalOffset(val);
        Animate(VerticalScrollOffsetProperty, _computedVerticalOffset);
    }

    private void HorizontalScroll(double val)
    {
        // Same clamping and 0.1 tolerance as VerticalScroll, measured against ScrollableWidth.
        if (Math.Abs(_computedHorizontalOffset - ValidateHorizontalOffset(val)) <= 0.1)
        {
            return;
        }

        _computedHorizontalOffset = ValidateHorizontalOffset(val);
        Animate(HorizontalScrollOffsetProperty, _computedHorizontalOffset);
    }

    private double ValidateVerticalOffset(double verticalOffset)
    {
        // Clamps to the range 0 to ScrollOwner.ScrollableHeight; because this reads the owner,
        // ScrollOwner must be set before any relative scroll.
        if (verticalOffset < (double)0)
        {
            return (double)0;
        }

        return verticalOffset <= _decoratedScrollInfo.ScrollOwner.ScrollableHeight
            ? verticalOffset
            : _decoratedScrollInfo.ScrollOwner.ScrollableHeight;
    }
    
    private double ValidateHorizontalOffset(double horizontalOffset)
    {
        if (horizontalOffset < (double)0)
        {
            return (double)0;
        }
    
        return horizontalOffset <= _decoratedScrollInfo.ScrollOwner.ScrollableWidth
            ? horizontalOffset
            : _decoratedScrollInfo.ScrollOwner.ScrollableWidth;
    }
    
    /// <summary>
    /// Called for each animated value, so the wrapped panel moves in small steps; it also runs on
    /// the jumps caused by Set calls.
    /// </summary>
    private static void OnVerticalScrollOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((ScrollInfoDecorator)d)._decoratedScrollInfo.SetVerticalOffset((double)e.NewValue);
    }
    
    private static void OnHorizontalScrollOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((ScrollInfoDecorator)d)._decoratedScrollInfo.SetHorizontalOffset((double)e.NewValue);
    }
}
