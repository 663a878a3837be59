/*
 * Hosts a schema-matching view in a grid of three columns: a left extractors panel, the main
 * content and a right copied-data panel. The side panels open and close by animating their
 * expander's width. At construction each side column is taken out of the window width, and the
 * left one also shifts the window right. A column is put back after the first render or just
 * before its panel expands, and the coordinates provider moves the window so the wider area stays
 * on screen. Window height grows through a storyboard when matching entries overflow, until some
 * other height change turns auto-resize off. Resizing the copied-data panel temporarily switches
 * the grid columns between star and fixed widths and sets MinWidth and MaxWidth.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using UiPath.ClipboardAI.Behaviors;
using UiPath.ClipboardAI.Controls;
using UiPath.ClipboardAI.Controls.SchemaMatching;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.Themes.Apollo.Controls;
using UiPath.ClipboardAI.ViewModels;
using UiPath.Shared.Recorder.Design.Extensions;
using UiPath.Shared.Recorder.Design.Windows.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Services;
using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Themes.Apollo.Controls;

namespace UiPath.ClipboardAI.Windows;

/// <summary>
/// Interaction logic for SchemaMatchingWindow.xaml
/// </summary>
partial class SchemaMatchingWindow : Window, IDialogWindow, IWindow
{
    /// <summary>
    /// Holds a copy of ActualWidth and ActualHeight, written by UpdateActualSize.
    /// </summary>
    public static readonly DependencyProperty ActualSizeProperty =
        DependencyProperty.Register("ActualSize", typeof(Size), typeof(SchemaMatchingWindow));

    /// <summary>
    /// Added to the image width in GetMaxCopiedDataPanelWidth so the copied-data panel's upper
    /// limit leaves room for a vertical scrollbar.
    /// </summary>
    private const int ScrollbarWidth = 14; //approximate width, as the actual value is not available at this moment

    private readonly SchemaMatchingViewModel _viewModel;
    private readonly IUiCoordinatesProvider _coordinatesProvider;
    /// <summary>
    /// Kept in a field so OnClosing can remove the same delegate instance that the constructor
    /// registered.
    /// </summary>
    private readonly MouseButtonEventHandler _mouseOutsideExtractorsPanelHandler;
    /// <summary>
    /// Lower bound for the main content column, used when OnWindowResizeStarted computes MinWidth.
    /// </summary>
    private readonly double _mainContentMinWidth;
    /// <summary>
    /// Set while a panel's width animation runs, so a new expand or collapse request is ignored
    /// until the completion handler clears it.
    /// </summary>
    private bool _isAnimatingExtractorsPanel;
    private bool _isAnimatingCopiedDataPanel;
    /// <summary>
    /// The height and top animations and their storyboard are built once by CreateAnimations and
    /// reused on every auto-resize.
    /// </summary>
    private DoubleAnimation _expandWindowAnimation;
    private DoubleAnimation _movingWindowAnimation;
    private Storyboard _storyBoard;
    private DoubleAnimation _extractorsPanelAnimation;
    private bool _isClosed;
    private DoubleAnimation _copiedDataPanelAnimation;
    /// <summary>
    /// Cleared when the height changes while OnWindowSizeChanged is attached; after that
    /// ResizeWindowToFitContent does nothing.
    /// </summary>
    private bool _canAutoResize = true;
    /// <summary>
    /// True while the extractors column (370 wide) has been taken out of the window width; the next
    /// flag does the same for the copied-data column.
    /// </summary>
    private bool _collapsedWindowLeft;
    private bool _collapsedWindowRight;
    /// <summary>
    /// The copied-data column width saved by RemoveCopiedDataPanelHiddenArea, so
    /// AddCopiedDataPanelHiddenArea can restore it.
    /// </summary>
    private double _copiedDataColWidth;

    internal SchemaMatchingWindow(SchemaMatchingViewModel viewModel)
    {
        _viewModel = viewModel;
        _coordinatesProvider = ServiceResolver.Instance.Get<IUiCoordinatesProviderFactory>()
            .Create(this);
        DataContext = _viewModel;
        _viewModel.Window = this;
        _viewModel.MatchingEntryAdded += OnMatchingEntryAdded;
        _viewModel.CopiedDataPanelViewModel.PropertyChanged += OnCopiedDataPanelViewModelPropertyChanged;
        _viewModel.PropertyChanged += OnSchemaMatchingViewModelPropertyChanged;
        _mouseOutsideExtractorsPanelHandler = OnMainWindowClicked;
        // Registered with handledEventsToo set to true, so clicks that child controls mark as
        // handled still reach OnMainWindowClicked.
        AddHandler(Mouse.PreviewMouseDownEvent, _mouseOutsideExtractorsPanelHandler, true);
        var copiedDataWidth = _viewModel.CopiedDataPanelViewModel.CopiedDataWidth;
        // A stored width of 0 falls back to 380, which is also the minimum used elsewhere for this
        // column.
        if (copiedDataWidth == 0)
        {
            copiedDataWidth = 380;
        }

        // Starts with every column included. With width 380 this gives 1300; the two Remove calls
        // below subtract 370 and 380, leaving a visible width of 550 with Left moved 370 to the
        // right.
        Width = 920 + copiedDataWidth;
        _mainContentMinWidth = 494;
        // Must run before any of the named elements (CopiedDataColRef, RefTutorialOverlay,
        // WindowContentRef) are touched.
        InitializeComponent();
        CopiedDataColRef.Width = new GridLength(copiedDataWidth);
        Deactivated += OnDeactivated;
        Loaded += OnLoaded;
        DragWindowBehavior.SetIsEnabled(RefTutorialOverlay, true);
        // The content stays hidden until the callback dispatched from OnLoaded has put the columns
        // back, so the intermediate layout is never shown.
        WindowContentRef.Visibility = Visibility.Hidden;
        RemoveExtractorsPanelHiddenArea();
        RemoveCopiedDataPanelHiddenArea();
    }

    public Size ActualSize
    {
        get => (Size)GetValue(ActualSizeProperty);
        set => SetValue(ActualSizeProperty, value);
    }

    public static string SourceSchemaTextBoxTag { get; } = "SourceSchemaTextBoxTag";

    public string ChangeExtractorPopupBtnTag { get; } = "ChangeExtractorPopupBtnTag";

    public string DisplayExtractorsPanelBtnTag { get; } = "DisplayExtractorsPanelBtnTag";

    public string DisplayCopiedDataBtnTag { get; } = "DisplayCopiedDataBtnTag";

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        if (e.Handled)
        {
            return;
        }
        else if (e.Key == Key.F && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
        {
            // The modifier test masks only Control, so Ctrl+Shift+F also turns on the filter;
            // marking the event handled stops it from going further.
            _viewModel.SearchEntriesPanelViewModel.EnableFilterCommand.Execute(null);
            e.Handled = true;
        }
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        if (e.Handled)
        {
            return;
        }

        // Any key not yet handled goes to the view model, and its return value decides whether the
        // event counts as handled.
        e.Handled = _viewModel.HandleKey(e.Key);
    }

    protected override void OnContentRendered(EventArgs e)
    {
        // Switching to manual sizing lets the explicit Height and Width values set later stick.
        // MaxHeight, capped at the screen height in OnLoaded, is lifted again here.
        SizeToContent = SizeToContent.Manual;
        MaxHeight = double.PositiveInfinity;
        base.OnContentRendered(e);
        _viewModel.ToForegroundAsync().DoNotAwait();
        UpdateActualSize();
        // The size handler is attached only after the first render. From then on, each size change
        // refreshes ActualSize and can disable auto-resize.
        SizeChanged += OnWindowSizeChanged;

        // In add mode focus is left where it is; otherwise it goes to the title bar.
        if (!_viewModel.InAddMode)
        {
            MoveFocusOnTitleBar();
        }
    }

    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
        base.OnMouseDown(e);
        if (e.Handled)
        {
            return;
        }

        // A mouse press that no child handled moves logical and keyboard focus to the window
        // itself.
        SetFocusOnWindow();
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        WindowContentRef.Visibility = Visibility.Hidden;
        if (!_collapsedWindowLeft)
        {
            // Undoes the 370 shift to the left made when the extractors column was added back;
            // nothing is undone if the column is already removed.
            Left += 370;
        }

        // Stores the copied-data column width, truncated to an integer.
        _viewModel.CopiedDataPanelViewModel.SaveCopiedDataWidth((int)CopiedDataColRef.ActualWidth);
        base.OnClosing(e);
        // Set so the collapse completion handlers skip width writes once the window is closing.
        _isClosed = true;
        RemoveHandler(Mouse.PreviewMouseDownEvent, _mouseOutsideExtractorsPanelHandler);
        Deactivated -= OnDeactivated;
        _viewModel.CancelRefreshSourceSchema();
        _viewModel.IsClosed = true;
    }

    private void OnDeactivated(object sender, EventArgs e) 
    { 
        // Losing activation closes the extractors panel, except while the tutorial is shown.
        if (!_viewModel.TutorialViewModel.IsTutorialVisible)
        {
            CollapseExtractorsPanel();
        }
    }

    private void SetFocusOnWindow()
    {
        FocusManager.SetFocusedElement(this, this);
        Keyboard.Focus(this);
    }

    private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
    {
        UpdateActualSize();
        // ResizeWindowToFitContent detaches this handler before changing the height itself, so
        // only other height changes, such as a user drag, turn auto-resize off.
        if (e.HeightChanged)
        {
            // To avoid going outside the screen when the entries are displayed
            _canAutoResize = false;
        }
    }

    private void UpdateActualSize()
    {
        ActualSize = new Size(ActualWidth, ActualHeight);
        // The tutorial step is refreshed after every size update.
        _viewModel.TutorialViewModel.RefreshStep();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        var screenArea = _coordinatesProvider.GetWpfScreenArea();
        // Without a screen area the window is neither capped nor fitted to its content.
        if (screenArea.HasValue)
        {
            MaxHeight = screenArea.Value.Height;
            if (Height > MaxHeight)
            {
                Height = MaxHeight;
            }

            // Resize window to fit all the candidates. This will also constraint the window to the screen area.
            ResizeWindowToFitContent(false);
        }

        // Queued on the dispatcher so it runs after the current layout pass.
        Dispatcher.InvokeAsync(() =>
        {
            // Add hidden area after very first render so it will fill the spaces correclty.
            AddExtractorsPanelHiddenArea();
            // A panel that is marked as displayed expands, which restores its column through
            // _collapsedWindowRight; otherwise only the column space is restored.
            if (_viewModel.CopiedDataPanelViewModel.DisplayingCopiedDataPanel)
            {
                DisplayCopiedDataPanel();
            }
            else
            {
                AddCopiedDataPanelHiddenArea();
            }

            WindowContentRef.Visibility = Visibility.Visible;
        });

        // Runs its width check on a later dispatcher callback, not synchronously here.
        RestrictCopiedDataPanelWidth();
    }

    /// <summary>
    /// ApplicationIdle priority lets pending layout and input work finish before the title bar
    /// takes focus.
    /// </summary>
    private void MoveFocusOnTitleBar() => 
        Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, () => Keyboard.Focus(RefApolloTitleBar));

    private void OnMatchingEntryAdded(object sender, EventArgs e)
    {
        // We need to re-evaluate the window height when an element is added in case this has a scrollview or a candidate has more lines.
        Dispatcher.InvokeAsync(() => ResizeWindowToFitContent(true), DispatcherPriority.Background);
    }

    private void OnCopiedDataPanelViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(_viewModel.CopiedDataPanelViewModel.DisplayingCopiedDataPanel):
                if (_viewModel.CopiedDataPanelViewModel.DisplayingCopiedDataPanel)
                {
                    // Focus is moved into the panel only when the panel is opened through this
                    // property change.
                    DisplayCopiedDataPanel(true);
                }
                else
                {
                    CollapseCopiedDataPanel();
                }

                break;
            case nameof(_viewModel.CopiedDataPanelViewModel.CopiedDataPanelSelectedTabId):
                // A tab change or a new schema document re-runs the width limit, which acts only
                // while the image viewer is selected.
                RestrictCopiedDataPanelWidth();
                break;
        }
    }

    private void OnSchemaMatchingViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(_viewModel.SchemaDocumentViewModel))
        {
            RestrictCopiedDataPanelWidth();
        }
    }

    private void ResizeWindowToFitContent(bool runAnimation)
    {
        if (!_canAutoResize)
        {
            return;
        }

        var scrollViewer = RefMatchingEntriesList.GetFirstChild<ScrollViewer>();
        // The hidden part of the entries list, rounded up. For example, extent 640.3 and actual
        // height 500 give 141; adding 6 asks GetWindowArea for 147 extra pixels.
        var toGrow = Math.Ceiling(scrollViewer.ExtentHeight - scrollViewer.ActualHeight);
        if (toGrow <= 0)
        {
            return;
        }

        // 1.5 is the maximum padding/margin in the popup
        var newBounds = _coordinatesProvider.GetWindowArea(toGrow + 1.5 * 4);
        // A null result from the provider leaves the window as it is.
        if (!newBounds.HasValue)
        {
            return;
        }

        // Detached so this method's own height change does not clear _canAutoResize. The handler
        // is reattached at once without animation, or in the expand animation's Completed handler.
        SizeChanged -= OnWindowSizeChanged;
        if (runAnimation)
        {
            RunAnimations(newBounds.Value.Height, newBounds.Value.Y);
        }
        else
        {
            Top = newBounds.Value.Y;
            Height = newBounds.Value.Height;
            SizeChanged += OnWindowSizeChanged;
        }
    }

    private void RunAnimations(double newHeight, double newTop)
    {
        CreateAnimations();
        // The same storyboard is reused, and only the targets change on each run.
        _expandWindowAnimation.To = newHeight;
        _movingWindowAnimation.To = newTop;
        _storyBoard.Begin(this);
    }

    private void CreateAnimations()
    {
        if (_storyBoard != null)
        {
            return;
        }

        var duration = new Duration(TimeSpan.FromMilliseconds(200));
        var ease = new CubicEase { EasingMode = EasingMode.EaseOut };

        _expandWindowAnimation = new DoubleAnimation();
        _expandWindowAnimation.Duration = duration;
        _expandWindowAnimation.EasingFunction = ease;
        // FillBehavior.Stop drops the animated value at the end, which is why Completed writes the
        // final values back as local values.
        _expandWindowAnimation.FillBehavior = FillBehavior.Stop;
        // Keeps the final height and top as local values, then hooks the size handler again only
        // after the animated height change has finished.
        _expandWindowAnimation.Completed += (_, _) =>
        {
            Height = _expandWindowAnimation.To.Value;
            Top = _movingWindowAnimation.To.Value;
            SizeChanged += OnWindowSizeChanged;
        };
        // Targets are resolved by the window's Name in the scope passed to Storyboard.Begin(this).
        Storyboard.SetTargetName(_expandWindowAnimation, Name);
        Storyboard.SetTargetProperty(_expandWindowAnimation, new PropertyPath(HeightProperty));

        _movingWindowAnimation = new DoubleAnimation();
        _movingWindowAnimation.Duration = duration;
        _movingWindowAnimation.EasingFunction = ease;
        _movingWindowAnimation.FillBehavior = FillBehavior.Stop;
        Storyboard.SetTargetName(_movingWindowAnimation, Name);
        Storyboard.SetTargetProperty(_movingWindowAnimation, new PropertyPath(TopProperty));

        _storyBoard = new Storyboard();
        _storyBoard.Children.Add(_expandWindowAnimation);
        _storyBoard.Children.Add(_movingWindowAnimation);
    }

    private void DisplayExtractorsPanelBtnOnClick(object sender, RoutedEventArgs e)
    {
        if (_viewModel.DisplayingExtractorsPanel)
        {
            CollapseExtractorsPanel();
        }
        else
        {
            DisplayExtractorsPanel();
        }
    }

    private void DisplayExtractorsPanel()
    {
        if (_viewModel.DisplayingExtractorsPanel || _isAnimatingExtractorsPanel)
        {
            return;
        }

        // The column must be back in the grid before the expander can grow into it.
        if (_collapsedWindowLeft)
        {
            AddExtractorsPanelHiddenArea();
        }

        _isAnimatingExtractorsPanel = true;
        _viewModel.DisplayingExtractorsPanel = true;

        var screenBounds = _coordinatesProvider.GetWpfScreenArea();
        // The minimum height is 1050 when the help command is shown and 1000 otherwise, capped to
        // the screen height; on a 900-high screen it becomes 900.
        var minHeight = _viewModel.ExtractorsPanelViewModel.ShowHelpCommand ? 1050 : 1000;
        MinHeight = screenBounds.HasValue ? Math.Min(minHeight, screenBounds.Value.Height) : minHeight;
        // Queued so the restored column and new MinHeight are laid out before the window is placed
        // within the screen and the width animates to 370.
        Dispatcher.InvokeAsync(() =>
        {
            var newPositionInScreen = GetWindowPositionInScreenBounds(ExpandDirection.Left);
            _coordinatesProvider.SetWindowArea(newPositionInScreen);

            var animation = GetExtractorsPanelAnimation();
            animation.To = 370d;
            animation.Completed += ExpandExtractorsPanelAnimationCompleted;
            RefExtractorsPanelExpander.BeginAnimation(WidthProperty, animation);
        });
        Keyboard.Focus(RefExtractorsPanelView);
    }

    private void ExpandExtractorsPanelAnimationCompleted(object sender, EventArgs e)
    {
        // The animation object is shared by expand and collapse, so each run removes its own
        // Completed handler before the next run adds another.
        GetExtractorsPanelAnimation().Completed -= ExpandExtractorsPanelAnimationCompleted;
        // A local width of 370 replaces the animated value, which FillBehavior.Stop removes.
        RefExtractorsPanelExpander.Width = 370;
        _isAnimatingExtractorsPanel = false;
        // After expansion the minimum height falls back to 455.
        MinHeight = 455;  // the minimum set in spec

        Dispatcher.InvokeAsync(() => _viewModel.TutorialViewModel.StartExtractorsTutorial());
    }

    private void CollapseExtractorsPanel()
    {
        if (!_viewModel.DisplayingExtractorsPanel || _isAnimatingExtractorsPanel)
        {
            return;
        }

        _isAnimatingExtractorsPanel = true;
        _viewModel.DisplayingExtractorsPanel = false;

        // Collapsing only animates the expander to 0. The 370 column stays in the window until
        // OnWindowResizeStarted or a reload removes it.
        var animation = GetExtractorsPanelAnimation();
        animation.To = 0;
        animation.Completed += CollapseExtractorsPanelAnimationCompleted;
        RefExtractorsPanelExpander.BeginAnimation(WidthProperty, animation);
    }

    private void CollapseExtractorsPanelAnimationCompleted(object sender, EventArgs e)
    {
        GetExtractorsPanelAnimation().Completed -= CollapseExtractorsPanelAnimationCompleted;
        // If this returns, _isAnimatingExtractorsPanel stays true, so no later toggle runs on the
        // closed window.
        if (_isClosed)
        {
            // Prevent exception 'window.cs(...):  Property ActualWidth cannot be changed at this time. ...'
            // that can be triggered by animation if the window is closed just after collapsing the panel.
            // Width change triggers ActualWidth change which is declared in an invalid scope for cs(). 
            return;
        }

        RefExtractorsPanelExpander.Width = 0;
        _isAnimatingExtractorsPanel = false;
    }

    private DoubleAnimation GetExtractorsPanelAnimation()
    {
        // One animation is created lazily and shared by expand and collapse.
        if (_extractorsPanelAnimation != null)
        {
            return _extractorsPanelAnimation;
        }

        _extractorsPanelAnimation = CreateExpandPanelAnimation();
        return _extractorsPanelAnimation;
    }

    private void DisplayCopiedDataPanel(bool isFocusRequested = false)
    {
        // Checks the expander width, not the view-model flag, because the flag has already changed
        // when this is called from its PropertyChanged handler.
        if (RefCopiedDataExpander.Width != 0 || _isAnimatingCopiedDataPanel)
        {
            return;
        }

        if (_collapsedWindowRight)
        {
            AddCopiedDataPanelHiddenArea();
        }

        _isAnimatingCopiedDataPanel = true;
        RefCopiedDataPanelView.Visibility = Visibility.Visible;
        Dispatcher.InvokeAsync(() =>
        {
            var newPositionInScreen = GetWindowPositionInScreenBounds(ExpandDirection.Right);
            _coordinatesProvider.SetWindowArea(newPositionInScreen);
            var animation = GetCopiedDataPanelAnimation();
            // The expander grows to the column's current pixel width.
            animation.To = CopiedDataColRef.Width.Value;
            animation.Completed += ExpandCopiedDataPanelAnimationCompleted;
            RefCopiedDataExpander.BeginAnimation(WidthProperty, animation);
        });
        
        if (isFocusRequested)
        {
            Keyboard.Focus(RefCopiedDataPanelView);
        }
    }

    private void ExpandCopiedDataPanelAnimationCompleted(object sender, EventArgs e)
    {
        GetCopiedDataPanelAnimation().Completed -= ExpandCopiedDataPanelAnimationCompleted;
        RefCopiedDataExpander.Width = CopiedDataColRef.Width.Value;
        _isAnimatingCopiedDataPanel = false;
    }

    private void CollapseCopiedDataPanel()
    {
        if (RefCopiedDataExpander.Width == 0 || _isAnimatingCopiedDataPanel)
        {
            return;
        }

        _isAnimatingCopiedDataPanel = true;
        // The view is hidden immediately, before the width animation starts.
        RefCopiedDataPanelView.Visibility = Visibility.Hidden;
        var animation = GetCopiedDataPanelAnimation();
        animation.To = 0;
        animation.Completed += CollapseCopiedDataPanelAnimationCompleted;
        RefCopiedDataExpander.BeginAnimation(WidthProperty, animation);
    }

    private void CollapseCopiedDataPanelAnimationCompleted(object sender, EventArgs e)
    {
        GetCopiedDataPanelAnimation().Completed -= CollapseCopiedDataPanelAnimationCompleted;
        if (_isClosed)
        {
            // Prevent exception 'window.cs(...):  Property ActualWidth cannot be changed at this time. ...'
            // that can be triggered by animation if the window is closed just after collapsing the panel.
            // Width change triggers ActualWidth change which is declared in an invalid scope for cs(). 
            return;
        }

        RefCopiedDataExpander.Width = 0;
        _isAnimatingCopiedDataPanel = false;
    }

    private DoubleAnimation GetCopiedDataPanelAnimation()
    {
        if (_copiedDataPanelAnimation != null)
        {
            return _copiedDataPanelAnimation;
        }

        _copiedDataPanelAnimation = CreateExpandPanelAnimation();
        return _copiedDataPanelAnimation;
    }

    private System.Drawing.Rectangle GetWindowPositionInScreenBounds(ExpandDirection expandDirection)
    {
        var movement = 0;
        var width = 0;
        switch (expandDirection)
        {
            case ExpandDirection.Left:
                // Expanding left with the copied-data panel hidden and a 380 column gives movement
                // 398 and width 408. With that panel shown, the width is 0.
                movement = 370 + 28;
                width = _viewModel.CopiedDataPanelViewModel.DisplayingCopiedDataPanel ? 0 : (int)CopiedDataColRef.Width.Value + 28;
                break;
            case ExpandDirection.Right:
                // Expanding right needs no movement when the extractors panel is already shown;
                // the width is always the column width plus 28.
                movement = _viewModel.DisplayingExtractorsPanel ? 0 : 370 + 28;
                width = (int)CopiedDataColRef.Width.Value + 28;
                break;
        }

        return _coordinatesProvider.GetWindowPositionInScreenBounds(movement, width, expandDirection);
    }

    private DoubleAnimation CreateExpandPanelAnimation()
    {
        // Shared settings for both panel animations: 200 ms, cubic ease-out, value dropped at the
        // end.
        var animation = new DoubleAnimation();
        animation.Duration = new Duration(TimeSpan.FromMilliseconds(200));
        animation.EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut };
        animation.FillBehavior = FillBehavior.Stop;

        return animation;
    }

    private void OnMainWindowClicked(object sender, MouseButtonEventArgs e)
    {
        // Any click outside the feedback widget closes its open popup, even while the tutorial is
        // shown.
        if (e.Source is not FeedbackWidget && RefFeedbackWidget.IsPopupOpen)
        {
            RefFeedbackWidget.ClosePopup();
            SetFocusOnWindow();
        }

        if (e.Source is not FrameworkElement frameworkElement)
        {
            return;
        }

        if (_viewModel.TutorialViewModel.IsTutorialVisible)
        {
            return;
        }

        // Do not close popup when clicking on buttons that open the Extractors panel.
        if (DisplayExtractorsPanelBtnTag.Equals(frameworkElement.Tag))
        {
            return;
        }

        // The extractors panel collapses only on clicks outside the title bar, resize handles,
        // both panels and the copied-data button.
        if (_viewModel.DisplayingExtractorsPanel
            // Not inside title bar
            && e.Source is not ApolloTitleBar && frameworkElement.GetParent<ApolloTitleBar>() == null
            // not resizing the window
            && e.Source is not ApolloWindowResizeElement && frameworkElement.GetParent<ApolloWindowResizeElement>() == null
            // not clicking on the extractors panel
            && e.Source is not ExtractorsPanelView && frameworkElement.GetParent<ExtractorsPanelView>() == null
            // not clicking on the copied data panel
            && e.Source is not CopiedDataPanelView && frameworkElement.GetParent<CopiedDataPanelView>() == null
            // not clicking the copied data button
            && !DisplayCopiedDataBtnTag.Equals(frameworkElement.Tag))
        {
            CollapseExtractorsPanel();
        }
    }

    private void OnWindowResizeStarted(object? sender, EventArgs e)
    {
        // MinWidth is lowered first, so taking columns out below cannot conflict with the current
        // minimum.
        MinWidth = _mainContentMinWidth;
        if (!_collapsedWindowLeft && RefExtractorsPanelExpander.Width == 0)
        {
            // Columns of panels that are collapsed but still take space are removed, so a user
            // resize affects only visible content.
            RemoveExtractorsPanelHiddenArea();
        }
        
        if (!_collapsedWindowRight && RefCopiedDataExpander.Width == 0)
        {
            RemoveCopiedDataPanelHiddenArea();
        }

        // With both side columns removed this is 0 + 494 + 0 + 56 = 550, the starting visible
        // width; with a 380 copied-data column it is 930.
        MinWidth = ExtractorsColRef.Width.Value + _mainContentMinWidth + CopiedDataColRef.Width.Value + 56;
    }

    private void OnCopiedDataPanelResizeStarted(object sender, EventArgs e)
    {
        // Freezes the content column at its current pixel width before the columns are rearranged.
        ContentColRef.Width = new GridLength(ContentColRef.ActualWidth);
        OnWindowResizeStarted(sender, e);
        AddPanelsConstraintsBeforeResizingCopiedDataPanel();
    }

    private void AddPanelsConstraintsBeforeResizingCopiedDataPanel()
    {
        ContentColRef.Width = new GridLength(ContentColRef.ActualWidth);
        // A star width makes the copied-data column take all width gained or lost while the user
        // drags.
        CopiedDataColRef.Width = new GridLength(1, GridUnitType.Star);
        // The 380 term keeps the copied-data panel from shrinking below 380 during the drag.
        MinWidth = ExtractorsColRef.Width.Value + ContentColRef.ActualWidth + 380 + 56;
        // NaN width with stretch alignment lets the expander fill whatever width the column gets.
        RefCopiedDataExpander.Width = Double.NaN;
        RefCopiedDataExpander.HorizontalAlignment = HorizontalAlignment.Stretch;
        // With a loaded image, MaxWidth stops the panel from growing wider than the image needs.
        if (_viewModel.CopiedDataPanelViewModel.IsImageViewerSelected && CopiedDataImageLoaded())
        {
            var maxCopiedDataPanelWidth = GetMaxCopiedDataPanelWidth();
            MaxWidth = ExtractorsColRef.Width.Value + ContentColRef.ActualWidth + maxCopiedDataPanelWidth + 56;
        }
    }
    
    /// <summary>
    /// A null schema document makes the lifted comparison false.
    /// </summary>
    private bool CopiedDataImageLoaded() => _viewModel.SchemaDocumentViewModel?.ImageSize.Width > 0;

    private double GetMaxCopiedDataPanelWidth()
    {
        var imageWidth = _viewModel.SchemaDocumentViewModel?.ImageSize.Width ?? 0;
        var extraWidth = RefCopiedDataExpander.ActualWidth - RefCopiedDataPanelView.ImageViewerAllocatedSize.Width;
        // For example, image 800, expander 420 and image viewer 400 give 800 + 20 + 14 = 834.
        return imageWidth + extraWidth + ScrollbarWidth;
    }

    private void OnCopiedDataPanelResizeCompleted(object sender, EventArgs e)
    {
        RemovePanelsConstraintsAfterResizingCopiedDataPanel();
    }

    private void RemovePanelsConstraintsAfterResizingCopiedDataPanel()
    {
        // Reverses the drag setup: the copied-data column is frozen at its resulting width, the
        // content column takes the star share again and the width limits are cleared.
        CopiedDataColRef.Width = new GridLength(CopiedDataColRef.ActualWidth);
        RefCopiedDataExpander.Width = CopiedDataColRef.Width.Value;
        RefCopiedDataExpander.HorizontalAlignment = HorizontalAlignment.Left;
        ContentColRef.Width = new GridLength(1, GridUnitType.Star);
        MinWidth = 0;
        MaxWidth = Double.PositiveInfinity;
    }

    private void RestrictCopiedDataPanelWidth()
    {
        if (!_viewModel.CopiedDataPanelViewModel.IsImageViewerSelected)
        {
            return;
        }

        // Skipped during any panel animation, because the expander's ActualWidth is not final yet.
        if (_isAnimatingExtractorsPanel || _isAnimatingCopiedDataPanel)
        {
            return;
        }

        Dispatcher.InvokeAsync(() =>
        {
            if (!CopiedDataImageLoaded())
            {
                return;
            }

            var maxCopiedDataPanelWidth = GetMaxCopiedDataPanelWidth();
            // Nothing happens if the panel is already no wider than the image needs.
            if (maxCopiedDataPanelWidth >= RefCopiedDataExpander.ActualWidth)
            {
                return;
            }

            // The panel is wider than the image needs, so the resize constraints are applied and
            // then lifted in the same callback.
            AddPanelsConstraintsBeforeResizingCopiedDataPanel();
            RemovePanelsConstraintsAfterResizingCopiedDataPanel();
        });
    }

    private void RemoveCopiedDataPanelHiddenArea()
    {
        _collapsedWindowRight = true;
        // Saves the column width before zeroing it. For example, a 380 column shrinks a 930 window
        // to 550.
        _copiedDataColWidth = CopiedDataColRef.Width.Value;
        Width -= _copiedDataColWidth;
        CopiedDataColRef.Width = new GridLength(0);
    }

    private void AddCopiedDataPanelHiddenArea()
    {
        _collapsedWindowRight = false;

        // The window may not reach the desired width, for example because of MaxWidth. Width is
        // then reset to the actual width, and the shortfall is passed on.
        var desiredWidth = Width + _copiedDataColWidth;
        Width = desiredWidth;
        CopiedDataColRef.Width = new GridLength(_copiedDataColWidth);

        if (Width != ActualWidth)
        {
            Width = ActualWidth;
        }

        var exceedingWidth = desiredWidth - ActualWidth;
        EnsureContentDoNotExceedWindowWidth(exceedingWidth);
    }

    private void RemoveExtractorsPanelHiddenArea()
    {
        _collapsedWindowLeft = true;
        const int collapsedPanelHidden = 370;
        // Moving Left by the same 370 keeps the right edge in place while the left column
        // disappears.
        Width -= collapsedPanelHidden;
        Left += collapsedPanelHidden;
        ExtractorsColRef.Width = new GridLength(0);
    }

    private void AddExtractorsPanelHiddenArea()
    {
        _collapsedWindowLeft = false;

        const int collapsedPanelHidden = 370;
        // Growing by 370 and moving Left back by 370 keeps the right edge fixed, mirroring
        // RemoveExtractorsPanelHiddenArea.
        var desiredWidth = Width + collapsedPanelHidden;
        Width = desiredWidth;
        Left -= collapsedPanelHidden;
        ExtractorsColRef.Width = new GridLength(collapsedPanelHidden);

        if (Width != ActualWidth)
        {
            Width = ActualWidth;
        }

        var exceedingWidth = desiredWidth - ActualWidth;
        EnsureContentDoNotExceedWindowWidth(exceedingWidth);
    }

    private void EnsureContentDoNotExceedWindowWidth(double exceedingWidth)
    {
        // Only the copied-data column is shrunk, and only while it is part of the window, with a
        // floor of 380. A 500 column with 30 to spare becomes 470, but a 380 column stays 380.
        if (exceedingWidth > 0 && !_collapsedWindowRight)
        {
            var copiedDataColWidth = CopiedDataColRef.Width.Value;
            var newCopiedDataColWidth = Math.Max(380, copiedDataColWidth - exceedingWidth);
            CopiedDataColRef.Width = new GridLength(newCopiedDataColWidth);
            // The expander follows the new width only when expanded, so a collapsed panel keeps
            // its 0 width.
            if (RefCopiedDataExpander.Width > 0)
            {
                RefCopiedDataExpander.Width = CopiedDataColRef.Width.Value;
            }
        }
    }

    /// <summary>
    /// Creates the native handle on request, even before the window is shown.
    /// </summary>
    IntPtr IWindow.EnsureHandle() => new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
}
