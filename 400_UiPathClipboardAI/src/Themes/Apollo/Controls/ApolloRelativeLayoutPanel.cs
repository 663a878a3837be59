/*
 * Lays out children in proportion to integer rectangles attached to them through AbsoluteRect,
 * scaling the whole layout to fit the space it is given while keeping its aspect ratio. The
 * absolute panel size runs from the origin to the lower-right corner of the union of those
 * rectangles. Measure and arrange both turn that size into a render size with GetRenderSize and
 * place each child at the same fraction of it. Inside a ScrollViewer the panel's Width is bound to
 * the viewport width. Changing the ZoomIn or BringIntoView flag on a child queues
 * ZoomAndBringIntoView, which can widen the panel so the flagged children plus a margin fill the
 * viewport, then scrolls them into view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using UiPath.Shared.Recorder.Design.Extensions;

using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Windows.Size;

namespace UiPath.ClipboardAI.Themes.Apollo.Controls;

internal class ApolloRelativeLayoutPanel : Panel
{
    /// <summary>
    /// Padding added on each side of the flagged children's area before zooming or scrolling. It is
    /// in AbsoluteRect units rather than screen pixels and defaults to 50.
    /// </summary>
    public static readonly DependencyProperty ZoomInMarginProperty = DependencyProperty.Register(nameof(ZoomInMargin), 
        typeof(int), typeof(ApolloRelativeLayoutPanel), new PropertyMetadata(50, default));
    
    /// <summary>
    /// Upper limit on the render width as a multiple of the absolute panel width. It applies only
    /// under DownOnly while some child has ZoomIn set, and defaults to 5.
    /// </summary>
    public static readonly DependencyProperty MaxZoomInFactorProperty  = DependencyProperty.Register(
        nameof(MaxZoomInFactor), typeof(int), typeof(ApolloRelativeLayoutPanel), new PropertyMetadata(5, default));
    
    /// <summary>
    /// No default is given, so this starts as StretchDirection's zero value, UpOnly, which keeps
    /// the layout from shrinking below its absolute size.
    /// </summary>
    public static readonly DependencyProperty ContentStretchDirectionProperty = DependencyProperty.Register(nameof(ContentStretchDirection),
        typeof(StretchDirection), typeof(ApolloRelativeLayoutPanel), new FrameworkPropertyMetadata());

    /// <summary>
    /// Child rectangle in absolute units, using System.Drawing integer coordinates; changing it
    /// re-runs measure and arrange.
    /// </summary>
    public static readonly DependencyProperty AbsoluteRectProperty = DependencyProperty.RegisterAttached(
        "AbsoluteRect",
        typeof(Rectangle), typeof(ApolloRelativeLayoutPanel),
        new FrameworkPropertyMetadata(default(Rectangle), FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));
    
    /// <summary>
    /// This flag and BringIntoView both run their handler on every change, from true to false as
    /// well as from false to true.
    /// </summary>
    public static readonly DependencyProperty ZoomInProperty = DependencyProperty.RegisterAttached("ZoomIn",
        typeof(bool), typeof(ApolloRelativeLayoutPanel),
        new FrameworkPropertyMetadata(OnZoomInChanged));

    public static readonly DependencyProperty BringIntoViewProperty = DependencyProperty.RegisterAttached("BringIntoView",
        typeof(bool), typeof(ApolloRelativeLayoutPanel),
        new PropertyMetadata(OnBringIntoViewChanged));
    
    public int ZoomInMargin
    {
        get => (int)GetValue(ZoomInMarginProperty);
        set => SetValue(ZoomInMarginProperty, value);
    }
    
    public int MaxZoomInFactor
    {
        get => (int)GetValue(MaxZoomInFactorProperty);
        set => SetValue(MaxZoomInFactorProperty, value);
    }
    
    public StretchDirection ContentStretchDirection
    {
        get => (StretchDirection)GetValue(ContentStretchDirectionProperty);
        set => SetValue(ContentStretchDirectionProperty, value);
    }

    public ApolloRelativeLayoutPanel()
    {
        Loaded += OnLoaded;
    }

    /// <summary>
    /// Detaches itself, so the Width binding is made only on the first load. Without an enclosing
    /// ScrollViewer the Width stays unbound.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        Loaded -= OnLoaded;
        var parent = this.GetParent<ScrollViewer>();
        if (parent == null)
        {
            return;
        }

        BindWidthToParent(parent);
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        var scrollViewer = this.GetParent<ScrollViewer>();
        // if Vertical bar scroll is not visible, width should diminished according to its width
        if (scrollViewer is { ComputedVerticalScrollBarVisibility: not Visibility.Visible })
        {
            var scrollBarWidth = GetVerticalScrollBarWidth(scrollViewer);
            // can occur when we zoom in
            if (availableSize.Width > scrollBarWidth)
            {
                availableSize.Width = availableSize.Width - scrollBarWidth;
            }
        }

        // An empty panel takes no space.
        if (Children.Count == 0)
        {
            return new Size();
        }
        
        var absolutePanelSize = GetAbsolutePanelSize();
        var renderSize = GetRenderSize(absolutePanelSize, availableSize);
        // Every child is measured with the whole render size, not its own share; its final size
        // comes from ArrangeOverride.
        foreach (UIElement child in InternalChildren)
        {
            child.Measure(renderSize);
        }
        return renderSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var absolutePanelSize = GetAbsolutePanelSize();
        // With no usable absolute size there is nothing to scale by, so children are not arranged.
        if (absolutePanelSize.Width == 0 || absolutePanelSize.Height == 0)
        {
            return finalSize;
        }
        var renderSize = GetRenderSize(absolutePanelSize, finalSize);
        foreach (UIElement child in InternalChildren)
        {
            var childRect = GetAbsoluteRect(child);
            // Each rectangle becomes fractions of the absolute size, then multiples of the render
            // size. Example: absolute 1000x500, child (250, 100, 250x100) and render 500x250 give
            // fractions (0.25, 0.2, 0.25, 0.2) and an arranged rect (125, 50, 125x50).
            var relativeRect = new Rect(childRect.X / absolutePanelSize.Width, childRect.Y / absolutePanelSize.Height, 
                childRect.Width / absolutePanelSize.Width, childRect.Height / absolutePanelSize.Height);
            child.Arrange(new Rect(relativeRect.X * renderSize.Width,  
                relativeRect.Y * renderSize.Height,
                relativeRect.Width * renderSize.Width, relativeRect.Height * renderSize.Height));
        }
        
        return renderSize;
    }

    public static Rectangle GetAbsoluteRect(UIElement element)
    {
        return (Rectangle) element.GetValue(AbsoluteRectProperty);
    }

    public static void SetAbsoluteRect(UIElement element, Rectangle value)
    {
        element.SetValue(AbsoluteRectProperty, value);
    }
    
    public static bool GetZoomIn(UIElement element)
    {
        return (bool) element.GetValue(ZoomInProperty);
    }
    
    public static void SetZoomIn(UIElement element, bool value)
    {
        element.SetValue(ZoomInProperty, value);
    }
    
    private static void OnZoomInChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var panel = d.GetParent<ApolloRelativeLayoutPanel>();
        // Deferred through the dispatcher rather than run inside the property change. The true
        // argument means the set of zoomed children may have changed.
        panel?.Dispatcher.InvokeAsync(() => panel.ZoomAndBringIntoView(true));
    }
    
    public static bool GetBringIntoView(UIElement element)
    {
        return (bool) element.GetValue(BringIntoViewProperty);
    }
    
    public static void SetBringIntoView(UIElement element, bool value)
    {
        element.SetValue(BringIntoViewProperty, value);
    }
    
    private static void OnBringIntoViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var panel = d.GetParent<ApolloRelativeLayoutPanel>();
        // False means only scrolling; the panel Width is left as it is.
        panel?.Dispatcher.InvokeAsync(() => panel.ZoomAndBringIntoView(false));
    }

    private void ZoomAndBringIntoView(bool zoomedInChildrenChanged)
    {
        var scrollViewer = this.GetParent<ScrollViewer>();
        if (scrollViewer == null)
        {
            return;
        }

        var zoomedInChildren = GetZoomedInChildren();
        // Flagged children of both kinds, each counted once, form the area to show.
        var children = GetBroughtIntoViewChildren().Concat(zoomedInChildren).Distinct().ToList();
        var hasZoomIn = zoomedInChildren.Any();
        if (!hasZoomIn & zoomedInChildrenChanged)
        {
            // restore 
            BindWidthToParent(scrollViewer);
        }
        
        if (!children.Any())
        {
            return;
        }
        
        // unionArea includes ZoomInMargin and gives the new panel size and the scroll target.
        // childrenArea has no margin and only decides whether scrolling is needed.
        var unionArea = GetChildElementsAreaInfo(scrollViewer, children, true,  hasZoomIn);
        var childrenArea = GetChildElementsAreaInfo(scrollViewer, children, false,  hasZoomIn);

        if (hasZoomIn & zoomedInChildrenChanged)
        {
            // Replaces the viewport binding with a fixed width. The binding comes back only when a
            // ZoomIn change leaves no child zoomed.
            Width = unionArea.PanelSize.Width;
            // doesn't work next run
            if (scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
            {
                // Waiting on an empty Render-priority operation lets queued work at that priority,
                // such as the layout for the new Width, run before the visibility check below.
                Dispatcher.BeginInvoke(DispatcherPriority.Render, () => { }).Wait();
            }
        }

        // Already fully on screen, so no scrolling.
        if (IsRectangleVisible(childrenArea.ChildrenRect, scrollViewer))
        {
            return;
        }

        // Scrolls so the margin-padded area starts at the viewport's top-left corner.
        scrollViewer.ScrollToHorizontalOffset(unionArea.ChildrenRect.X);
        scrollViewer.ScrollToVerticalOffset(unionArea.ChildrenRect.Y);
    }
    
    /// <summary>
    /// Result of GetChildElementsAreaInfo: the panel size to use and the children's rectangle
    /// within a panel of that size.
    /// </summary>
    internal record ChildElementsAreaInfo
    {
        public Size PanelSize { get; init; }
        public Rect ChildrenRect { get; init; }
    }

    /// <summary>
    /// With zoom, the viewport divided by the area's fraction of the panel is the panel size at
    /// which the area fills the viewport. Example: absolute 1000x500, children area (400, 200,
    /// 100x50) and margin 50 give (350, 150, 200x150) and fractions (0.35, 0.3, 0.2, 0.3). An
    /// 800x600 viewport then gives 4000x2000, which GetRenderSize keeps, and the rect (1400, 600,
    /// 800x600).
    /// </summary>
    private ChildElementsAreaInfo GetChildElementsAreaInfo(ScrollViewer scrollViewer, List<FrameworkElement> children, bool addMargin,  bool zoomIn)
    {
        var width = scrollViewer.ViewportWidth;
        var height = scrollViewer.ViewportHeight;
        
        var absoluteSize = GetAbsolutePanelSize();
        var childrenArea =  GetChildrenArea(children);

        if (addMargin)
        {
            childrenArea = new Rect(childrenArea.X - ZoomInMargin,  childrenArea.Y - ZoomInMargin, 
                childrenArea.Width + 2 * ZoomInMargin, childrenArea.Height + 2 * ZoomInMargin);
        }

        var relativeArea = new Rect(childrenArea.X / absoluteSize.Width,  childrenArea.Y / absoluteSize.Height, 
            childrenArea.Width / absoluteSize.Width, childrenArea.Height / absoluteSize.Height);

        Size panelSize;
        if (zoomIn)
        {
            var availableSize = new Size(width / relativeArea.Width, height / relativeArea.Height);
            panelSize = GetRenderSize(absoluteSize, availableSize);
        }
        else
        {
            // Without zoom, the panel is taken to match the viewport width, as the Width binding
            // makes it, with the height following the aspect ratio.
            var ratioH = absoluteSize.Height / absoluteSize.Width;
            panelSize = new Size(width, width * ratioH);
        }

        var childrenRect = new Rect(panelSize.Width * relativeArea.X, panelSize.Height * relativeArea.Y,
            panelSize.Width * relativeArea.Width, panelSize.Height * relativeArea.Height);
        
        return new ChildElementsAreaInfo
        {
            PanelSize = panelSize,
            ChildrenRect = childrenRect
        };
    }

    private bool IsRectangleVisible(Rect elementRect, ScrollViewer scrollViewer)
    {
        // Viewport in content coordinates. Both corners must be inside, so a partly hidden area
        // counts as hidden.
        var parentRect = new Rect(scrollViewer.HorizontalOffset, scrollViewer.VerticalOffset, scrollViewer.ViewportWidth,
            scrollViewer.ViewportHeight);
        return parentRect.Contains(elementRect.TopLeft) && parentRect.Contains(elementRect.BottomRight);
    }

    private void BindWidthToParent(ScrollViewer parent)
    {
        var widthBinding = new Binding("ViewportWidth") { Source = parent };
        SetBinding(WidthProperty, widthBinding);
    }

    /// <summary>
    /// Fits the absolute aspect ratio inside the available size, then applies
    /// ContentStretchDirection. Example: absolute 1000x500 (ratio 2) in 800x600 (ratio 1.33) is
    /// width-limited and gives 800x400. Under DownOnly with no zoomed child that stays; under
    /// UpOnly it becomes 1000x500.
    /// </summary>
    private Size GetRenderSize(Size absolutePanelSize, Size availableSize)
    {
        if (absolutePanelSize.Height == 0 || absolutePanelSize.Width == 0)
        {
            return new Size(0, 0);
        }

        var ratio = absolutePanelSize.Width / absolutePanelSize.Height;
        // An infinite side, which a ScrollViewer can offer while measuring, is derived from the
        // finite one through the ratio. With both sides infinite, the absolute size is used.
        if (double.IsInfinity(availableSize.Width) && double.IsInfinity(availableSize.Height))
        {
            availableSize = absolutePanelSize;
        }
        else if (double.IsInfinity(availableSize.Height))
        {
            availableSize = new Size(availableSize.Width, availableSize.Width / ratio);
        }
        else if (double.IsInfinity(availableSize.Width))
        {
            availableSize = new Size(availableSize.Height * ratio, availableSize.Height);
        }

        var availableRatio = availableSize.Width / availableSize.Height;
        Size renderSize;
        if (ratio > availableRatio)
        {
            renderSize = new Size(availableSize.Width, availableSize.Width / ratio);
        }
        else
        {
            renderSize = new Size(availableSize.Height * ratio, availableSize.Height);
        }
        
        switch (ContentStretchDirection)
        {
            case StretchDirection.DownOnly:
                var hasZoomedInChildren = GetZoomedInChildren().Any();
                // limit zoom in, at least in vscode loading the design-time content doesn't return for ages 
                if (hasZoomedInChildren && renderSize.Width > absolutePanelSize.Width * MaxZoomInFactor)
                {
                    // Both sides use the same factor, so the aspect ratio is kept.
                    renderSize = new Size(absolutePanelSize.Width * MaxZoomInFactor, absolutePanelSize.Height * MaxZoomInFactor);
                }
                else if (!hasZoomedInChildren && renderSize.Width > absolutePanelSize.Width)
                {
                    renderSize = absolutePanelSize;
                }
                break;
            case StretchDirection.UpOnly:
                if (renderSize.Width < absolutePanelSize.Width)
                {
                    renderSize = absolutePanelSize;
                }
                break;
            case StretchDirection.Both:
                // already handled
                break;
        }

        return renderSize;
    }

    private Size GetAbsolutePanelSize()
    {
        // Uses the union's lower-right corner, not its width and height, so space between the
        // origin and the topmost or leftmost child is part of the panel. Example: children at
        // (100, 50, 200x100) and (400, 300, 100x100) give 500x400. Only FrameworkElement children
        // count.
        var childrenRect = GetChildrenArea(Children.OfType<FrameworkElement>().ToList());
        return new Size(childrenRect.BottomRight.X, childrenRect.BottomRight.Y);
    }

    private IEnumerable<FrameworkElement> GetZoomedInChildren()
    {
        // Lazy query: each enumeration reads the children's flags again.
        return Children.OfType<FrameworkElement>()
            .Where(GetZoomIn);
    }

    private IEnumerable<FrameworkElement> GetBroughtIntoViewChildren()
    {
        return Children.OfType<FrameworkElement>()
            .Where(GetBringIntoView);
    }

    private Rect GetChildrenArea(IReadOnlyCollection<FrameworkElement> children)
    {
        if (!children.Any())
        {
            return default;
        }

        // Starts from the first rectangle and widens to include each child's corners. An empty
        // list gives an all-zero Rect, which makes the absolute size 0x0.
        var firstRect = GetAbsoluteRect(children.First());
        var min = firstRect.Location;
        var max = firstRect.Location + firstRect.Size;
        foreach (var child in children)
        {
            var rect = GetAbsoluteRect(child);
            if (double.IsNaN(rect.X) ||double.IsNaN(rect.Y) || double.IsNaN(rect.Width)|| double.IsNaN(rect.Height))
            {
                continue;
            }

            if(min.X > rect.X)
            {
                min.X = rect.X;
            }
         
            if(min.Y > rect.Y)
            {
                min.Y = rect.Y;
            }
         
            Point bottomRight = rect.Location + rect.Size;
         
            if (max.X < bottomRight.X)
            {
                max.X = bottomRight.X;
            }
         
            if (max.Y < bottomRight.Y)
            {
                max.Y = bottomRight.Y;
            }
        }

        return new Rect(min.X, min.Y, max.X-min.X, max.Y-min.Y);
    }
    
    /// <summary>
    /// Looks up the template part named PART_VerticalScrollBar, matched without regard to case, and
    /// uses its Width property. Returns 0 when no such part is found.
    /// </summary>
    private static double GetVerticalScrollBarWidth(ScrollViewer scrollViewer)
    {
        // Get the width of the vertical scroll bar
        return scrollViewer.GetFirstChild<FrameworkElement>(c => c.Name.Equals("PART_VerticalScrollBar", StringComparison.OrdinalIgnoreCase))
                   ?.Width ?? 0;
    }
}
