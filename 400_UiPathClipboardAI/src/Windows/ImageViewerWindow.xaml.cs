/*
 * Shows an image across the working area of a screen, animating it out of a source element (or
 * from the screen centre when there is none) and back again on exit. One animation drives the
 * Progress dependency property: 0 to 2 on open, 2 to 0 on close. Each change calls SetProgress,
 * where the 0–1 part drives the geometric transform and the 1–2 part fades in the content. Once
 * the opening finishes, Exit plays the animation in reverse. While the viewer is open,
 * CurrentImage's RenderTransform holds the zoom and pan state, which wheel, buttons, keys and
 * dragging change and navigation resets.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using UiPath.ClipboardAI.Helpers;
using UiPath.ClipboardAI.ViewModels;
using UiPath.Core.Activities;
using UiPath.Shared.Recorder.Contracts;
using UiPath.Shared.Recorder.Design.Windows.Contracts;
using Window = System.Windows.Window;

namespace UiPath.ClipboardAI.Windows;

public partial class ImageViewerWindow : Window, IDialogWindow, IWindow {

    /// <summary>
    /// Two-way by default so a binding can follow the animated value; each change lands in
    /// OnProgressChanged.
    /// </summary>
    public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register(
        "Progress", typeof(double), typeof(ImageViewerWindow), new FrameworkPropertyMetadata(0.0, OnProgressChanged) { BindsTwoWayByDefault = true });

    private DoubleAnimation _animation;
    private Point _dragStartOffset;
    private Point _dragStartPoint;
    private bool _isClosing;
    private bool _isDragging;
    private bool _isMaximized;
    private readonly FrameworkElement _parent;
    private Rect _sourceRect;
    private readonly ImageViewerViewModel _viewModel;
    private Rect _windowRect;

    internal ImageViewerWindow(ImageViewerViewModel viewModel) {
        _parent = viewModel.SourceProvider.Parent;

        DataContext = _viewModel = viewModel;
        _viewModel.Window = this;
        _viewModel.IndexChangedEvent += OnIndexChanged;

        InitializeComponent();
    }

    public double Progress {
        get => (double)GetValue(ProgressProperty);
        set => SetValue(ProgressProperty, value);
    }

    /// <summary>
    /// Runs here because ConvertToWpfCoordinates needs the window's PresentationSource, which
    /// exists only once the source is initialized.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs e) {
        base.OnSourceInitialized(e);

        ComputeWindowRect();
        ComputeSourceRect();
        // Places the image at the source rectangle with the content hidden before the animation
        // begins.
        SetProgress(0);

        _animation = new DoubleAnimation {
            Duration = TimeSpan.FromMilliseconds(1000),
            EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut },
            FillBehavior = FillBehavior.HoldEnd,
            From = 0,
            To = 2
        };
        _animation.Completed += OpenAnimationCompleted;

        Dispatcher.InvokeAsync(() => { BeginAnimation(ProgressProperty, _animation); });
    }

    protected override void OnKeyDown(KeyEventArgs e) {
        base.OnKeyDown(e);
        switch (e.Key) {
            case Key.Escape:
                Exit();
                break;
            case Key.Left:
                _viewModel.PrevCommand.Execute(null);
                e.Handled = true;
                break;
            case Key.Right:
                _viewModel.NextCommand.Execute(null);
                e.Handled = true;
                break;
            case Key.Space:
                ResetZoom();
                break;
        }
    }

    /// <summary>
    /// Losing activation closes the viewer just as Escape does.
    /// </summary>
    protected override void OnDeactivated(EventArgs e) {
        base.OnDeactivated(e);
        Exit();
    }

    private static void OnProgressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        if (d is not ImageViewerWindow o) return;
        var progress = (double)e.NewValue;
        o.SetProgress(progress);
    }

    private void SetProgress(double progress) {
        // Example: progress 1.5 gives opacity 0.5 while the transform stays clamped at 1 (fully in
        // place); progress 0.4 gives opacity 0 and a transform 40% of the way from the source
        // rectangle.
        _viewModel.ContentOpacity = progress < 1 ? 0 : progress > 2 ? 1 : progress - 1;
        ImageViewerHelper.ComputeAnimationMatrices(CurrentImage.ActualWidth,
            _sourceRect, _windowRect, progress < 0 ? 0 : progress > 1 ? 1 : progress,
            out var holderMatrix, out var imgMatrix);

        CurrentImage.RenderTransform = new MatrixTransform(imgMatrix);
        ContentHolder.RenderTransform = new MatrixTransform(holderMatrix);
    }

    private void OnClose(object sender, RoutedEventArgs e) {
        Exit();
    }

    private void OnZoomIn(object sender, RoutedEventArgs e) {
        ZoomIn();
    }

    private void OnZoomOut(object sender, RoutedEventArgs e) {
        ZoomOut();
    }

    private void OnResetZoom(object sender, RoutedEventArgs e) {
        ResetZoom();
    }

    /// <summary>
    /// Records the pointer in window coordinates and the current translation, so each move can be
    /// computed from the drag start rather than added up step by step.
    /// </summary>
    private void OnImageMouseLeftDown(object sender, MouseButtonEventArgs e) {
        CurrentImage.CaptureMouse();
        _isDragging = true;
        var matrix = CurrentImage.RenderTransform.Value;
        _dragStartOffset = new Point(matrix.OffsetX, matrix.OffsetY);
        _dragStartPoint = e.GetPosition(this);
    }

    private void OnImageMouseLeftUp(object sender, MouseButtonEventArgs e) {
        if (!_isDragging) return;
        _isDragging = false;
        CurrentImage.ReleaseMouseCapture();
    }

    private void OnImageMouseMove(object sender, MouseEventArgs e) {
        if (!_isDragging) return;
        var matrix = CurrentImage.RenderTransform.Value;
        ImageViewerHelper.AdjustMatrixOffset(ref matrix, e.GetPosition(this), _dragStartPoint,
            _dragStartOffset, new Size(CurrentImage.ActualWidth, CurrentImage.ActualHeight),
            new Size(ImgHolder.ActualWidth, ImgHolder.ActualHeight));
        CurrentImage.RenderTransform = new MatrixTransform(matrix);
    }

    private void OnImageMouseWheel(object sender, MouseWheelEventArgs e) {
        // Each wheel notch upward scales by 1.1, downward by 1/1.1 (about 0.909), pivoting on the
        // pointer position inside the image.
        Zoom(e.Delta > 0 ? 1.1 : 1 / 1.1,
            e.GetPosition(CurrentImage));
        e.Handled = true;
    }

    private void OpenAnimationCompleted(object sender, EventArgs e) {
        // Each handler unsubscribes itself because the same animation object is reused for closing
        // with the opposite handler.
        _animation.Completed -= OpenAnimationCompleted;
        _isMaximized = true;
    }

    private void CloseAnimationCompleted(object sender, EventArgs e) {
        _animation.Completed -= CloseAnimationCompleted;
        Close();
    }

    private Rect GetCoordinates(FrameworkElement element) {
        var point = element.PointToScreen(new Point(0, 0));
        var pointWpf = ConvertToWpfCoordinates(point);
        return new Rect(pointWpf.X, pointWpf.Y, element.ActualWidth, element.ActualHeight);
    }

    private void ComputeWindowRect() {
        // Uses the parent element's window, or Owner when there is no parent, to pick the screen
        // the viewer covers. If no screen is found, the window size and _windowRect are left
        // unchanged.
        var handle = new WindowInteropHelper(_parent?.GetWindow() ?? Owner).Handle;
        var screen = _viewModel.GetScreen(handle);
        if (screen is null) return;
        var workingArea = screen.SystemAwareWorkingArea;

        // The working area is in device pixels and is converted to DIPs. At 150% scaling, a
        // 1920×1040 area at (0,0) becomes 1280×693.33, and the casts below truncate it to
        // 1280×693.
        var screenPointWPF = ConvertToWpfCoordinates(new Point(workingArea.X, workingArea.Y));
        var bottomRightPointScreen = ConvertToWpfCoordinates(new Point(workingArea.X + workingArea.Width, workingArea.Y + workingArea.Height));

        Top = (int)screenPointWPF.Y;
        Left = (int)screenPointWPF.X;
        Width = (int)(bottomRightPointScreen.X - screenPointWPF.X);
        Height = (int)(bottomRightPointScreen.Y - screenPointWPF.Y);
        _windowRect = new Rect(Left, Top, Width, Height);
    }

    private void ComputeSourceRect() {
        _sourceRect = _parent is null ? GetCenterRect() : GetParentRect();
    }

    private Rect GetCenterRect() {
        // A zero-size rectangle at the window centre, e.g. (640, 346.5, 0, 0) for a 1280×693
        // window at the origin, so the image grows from a point.
        return new Rect(_windowRect.Left + (_windowRect.Width / 2),
            _windowRect.Top + (_windowRect.Height / 2), 0, 0);
    }

    private Rect GetParentRect() {
        var parentRect = GetCoordinates(_parent);
        return ImageViewerHelper.ComputeListItemRect(new Size(CurrentImage.Source.Width, CurrentImage.Source.Height),
            GetCoordinates(ImgHolder), GetCoordinates(ContentHolder),
            _windowRect, parentRect);
    }

    private void Exit() {
        // Escape, the close button and deactivation can all arrive, and this guard lets only the
        // first one start the closing.
        if (_isClosing) return;
        _isClosing = true;

        if (IsMouseCaptured)
            ReleaseMouseCapture();

        // Only after the opening animation has completed is it reversed. An exit during the
        // opening closes at once.
        if (_isMaximized) {
            // Resets the zoom first so the reverse animation starts from the unzoomed image, and
            // takes the source rectangle again so the image returns to where its element is now.
            ResetZoom();
            ComputeSourceRect();
            _animation.From = 2;
            _animation.To = 0;
            _animation.Completed += CloseAnimationCompleted;
            Dispatcher.InvokeAsync(() => { BeginAnimation(ProgressProperty, _animation); });
        }
        else {
            Close();
        }
    }
    
    private void OnIndexChanged(object sender, EventArgs e) {
        ResetZoom();
    }

    private void ResetZoom() {
        CurrentImage.RenderTransform = new MatrixTransform(Matrix.Identity);
    }

    private void ZoomOut() {
        // The buttons and keys zoom about the image centre; the wheel zooms about the pointer.
        Zoom(1 / 1.1, new Point(CurrentImage.ActualWidth / 2, CurrentImage.ActualHeight / 2));
    }

    private void ZoomIn() {
        Zoom(1.1, new Point(CurrentImage.ActualWidth / 2, CurrentImage.ActualHeight / 2));
    }

    private void Zoom(double relativeScale, Point relativePivot) {
        var matrix = CurrentImage.RenderTransform.Value;
        // Passes M11 as the current scale, since only uniform scaling and translation are ever put
        // into this matrix.
        var newMatrix = ImageViewerHelper.ComputeZoomMatrix(matrix.M11, new Point(matrix.OffsetX, matrix.OffsetY),
             relativeScale, relativePivot, new Size(CurrentImage.ActualWidth, CurrentImage.ActualHeight),
            new Size(ImgHolder.ActualWidth, ImgHolder.ActualHeight));

        CurrentImage.RenderTransform = new MatrixTransform(newMatrix);
    }

    private Point ConvertToWpfCoordinates(Point p) {
        // Applies the inverse of the device transform, turning physical pixels into DIPs. It
        // depends on the window already having a presentation source.
        return PresentationSource.FromVisual(this)!.CompositionTarget.TransformFromDevice.Transform(p);
    }

    IntPtr IWindow.EnsureHandle() => new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
}
