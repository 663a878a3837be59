/*
 * Wraps a code editor host in a WPF control whose dependency properties drive the host's text,
 * language, arguments, namespaces, watermark, read-only state and height. The host is built on
 * Loaded through the factory and torn down on Unloaded or Dispose. Changes to the language,
 * arguments, namespaces or watermark reopen the host with a fresh config, and the host is rebuilt
 * when the factory's Matches says its kind no longer fits. Typed text flows back into Code and out
 * through CodeChanged, while Code set from outside reaches the host only when it differs from the
 * host's text. The viewport height is first estimated from VisibleLines and then corrected after
 * layout from the editor's measured line height.
 */
using System;
using System.Collections.Generic;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace UiPath.Studio.Plugin.Workflow.Widgets.CodeEditor
{
    /// <summary>
    /// WPF user control that hosts code editor feature.
    /// </summary>
    public partial class CodeEditorView : UserControl, IDisposable
    {
        /// <summary>
        /// Two-way by default, so edits typed in the editor reach a bound source without the
        /// binding asking for it.
        /// </summary>
        public static readonly DependencyProperty CodeProperty = DependencyProperty.Register(
            nameof(Code), typeof(string), typeof(CodeEditorView),
            new FrameworkPropertyMetadata(string.Empty,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnCodeChanged));

        /// <summary>
        /// Defaults to csharp; a change reruns ApplyCurrentConfig, which may replace the host with
        /// the other kind.
        /// </summary>
        public static readonly DependencyProperty LanguageIdProperty = DependencyProperty.Register(
            nameof(LanguageId), typeof(string), typeof(CodeEditorView),
            new PropertyMetadata("csharp", OnLanguageChanged));

        public static readonly DependencyProperty ArgumentsProperty = DependencyProperty.Register(
            nameof(Arguments), typeof(IReadOnlyList<CodeArgument>), typeof(CodeEditorView),
            new PropertyMetadata(null, OnArgumentsChanged));

        public static readonly DependencyProperty ImportedNamespacesProperty = DependencyProperty.Register(
            nameof(ImportedNamespaces), typeof(IReadOnlyCollection<string>), typeof(CodeEditorView),
            new PropertyMetadata(null, OnImportedNamespacesChanged));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool), typeof(CodeEditorView),
            new PropertyMetadata(false, OnIsReadOnlyChanged));

        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(
            nameof(Watermark), typeof(string), typeof(CodeEditorView),
            new PropertyMetadata(LocalizationResources.strings.CodeEditorWatermark, OnWatermarkChanged));

        /// <summary>
        /// Number of lines the editor viewport allocates when <see cref="FillHeight"/> is false.
        /// </summary>
        public static readonly DependencyProperty VisibleLinesProperty = DependencyProperty.Register(
            nameof(VisibleLines), typeof(int), typeof(CodeEditorView),
            new PropertyMetadata(DefaultVisibleLines, OnVisibleLinesChanged));

        /// <summary>
        /// Height of the editor area. The view sets this from <c>VisibleLines</c>
        /// or to <c>NaN</c> when <see cref="FillHeight"/> is true.
        /// </summary>
        public static readonly DependencyProperty ViewportHeightProperty = DependencyProperty.Register(
            nameof(ViewportHeight), typeof(double), typeof(CodeEditorView),
            new PropertyMetadata(DefaultVisibleLines * DefaultLineHeightFallback + ChromeVerticalPadding));

        /// <summary>
        /// When true, the viewport height is left to the parent. When false, the
        /// viewport height follows <see cref="VisibleLines"/>.
        /// </summary>
        public static readonly DependencyProperty FillHeightProperty = DependencyProperty.Register(
            nameof(FillHeight), typeof(bool), typeof(CodeEditorView),
            new PropertyMetadata(false, OnFillHeightChanged));

        /// <summary>
        /// With these defaults the first height estimate is 10 × 20 + 6 = 206 units, until a
        /// measured pass replaces it.
        /// </summary>
        private const int DefaultVisibleLines = 10;
        private const double DefaultLineHeightFallback = 20.0;
        private const double ChromeVerticalPadding = 6.0;
        /// <summary>
        /// Added on top of the measured lines and chrome when the viewport height is recalculated.
        /// </summary>
        private const double LineFitSlack = 2.0;

        private readonly ICodeEditorHostFactory _hostFactory;
        /// <summary>
        /// Null until OnLoaded builds it and null again after teardown; every method that touches
        /// it checks for null first.
        /// </summary>
        private ICodeEditorHost _host;
        private bool _isDisposed;
        /// <summary>
        /// Keeps LayoutUpdated from getting a second subscription while a recalculation is already
        /// queued.
        /// </summary>
        private bool _viewportRecalcPending;

        public string Code
        {
            get => (string)GetValue(CodeProperty);
            set => SetValue(CodeProperty, value);
        }

        public string LanguageId
        {
            get => (string)GetValue(LanguageIdProperty);
            set => SetValue(LanguageIdProperty, value);
        }

        public IReadOnlyList<CodeArgument> Arguments
        {
            get => (IReadOnlyList<CodeArgument>)GetValue(ArgumentsProperty);
            set => SetValue(ArgumentsProperty, value);
        }

        public IReadOnlyCollection<string> ImportedNamespaces
        {
            get => (IReadOnlyCollection<string>)GetValue(ImportedNamespacesProperty);
            set => SetValue(ImportedNamespacesProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public string Watermark
        {
            get => (string)GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }

        public int VisibleLines
        {
            get => (int)GetValue(VisibleLinesProperty);
            set => SetValue(VisibleLinesProperty, value);
        }

        public double ViewportHeight
        {
            get => (double)GetValue(ViewportHeightProperty);
            private set => SetValue(ViewportHeightProperty, value);
        }

        public bool FillHeight
        {
            get => (bool)GetValue(FillHeightProperty);
            set => SetValue(FillHeightProperty, value);
        }

        /// <summary>
        /// Current editor text as read from the host.
        /// </summary>
        public string CurrentCode => _host?.GetText() ?? string.Empty;

        /// <summary>
        /// Raised on every typed change. The two-way binding to <see cref="CodeProperty"/>
        /// is updated alongside.
        /// </summary>
        public event EventHandler<CodeCommittedEventArgs> CodeChanged;

        /// <summary>
        /// Raised when the editor host commits a change.
        /// </summary>
        public event EventHandler<CodeCommittedEventArgs> CodeCommitted;

        /// <summary>
        /// Host creation waits for Loaded; the constructor only wires the lifecycle and wheel
        /// handlers, and Dispose removes them again.
        /// </summary>
        public CodeEditorView(ICodeEditorHostFactory hostFactory)
        {
            _hostFactory = hostFactory ?? throw new ArgumentNullException(nameof(hostFactory));

            InitializeComponent();

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            DataContextChanged += OnDataContextChanged;
            PreviewMouseWheel += OnPreviewMouseWheel;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Bindings are set only when the new context is an ICodeEditorViewModel; any other
            // context leaves the existing bindings as they are.
            if (!(e.NewValue is ICodeEditorViewModel))
            {
                return;
            }

            // The PropertyChanged trigger pushes each edit to the view model at once rather than
            // when focus is lost.
            SetBinding(CodeProperty, new Binding(nameof(ICodeEditorViewModel.Code))
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            SetBinding(LanguageIdProperty, new Binding(nameof(ICodeEditorViewModel.LanguageId)));
            SetBinding(IsReadOnlyProperty, new Binding(nameof(ICodeEditorViewModel.IsReadOnly)));
            // The view model's Placeholder feeds Watermark.
            SetBinding(WatermarkProperty, new Binding(nameof(ICodeEditorViewModel.Placeholder)));
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // A repeated Loaded while a host exists is ignored; after Unloaded has torn the host
            // down, the next Loaded builds a new one.
            if (_host is not null)
            {
                return;
            }

            BuildHost();

            // Release initial keyboard focus if something stole it during the dialog's layout
            // pass, but let the mouse handle any later setfocus.
            Dispatcher.BeginInvoke(
                new Action(ReleaseInitialFocusIfStolen),
                System.Windows.Threading.DispatcherPriority.Loaded);
        }

        private void BuildHost()
        {
            // Events are hooked before ApplyCurrentConfig opens the host with the current property
            // values; the editor settings and viewport height follow, and the host control is
            // placed in the view last.
            _host = _hostFactory.Create(LanguageId);
            _host.TextChanged += OnHostTextChanged;
            _host.TextCommitted += OnHostTextCommitted;
            ApplyCurrentConfig();

            var syntaxEditor = _host.Editor;
            if (syntaxEditor is not null)
            {
                syntaxEditor.CanScrollPastDocumentEnd = false;
                // The menu items target _host.Editor, so the menu must be built after _host is
                // assigned.
                syntaxEditor.ContextMenu = BuildContextMenu();
                syntaxEditor.PreviewKeyDown += OnEditorPreviewKeyDown;
            }

            ApplyViewportHeight();
            EditorHost.Content = _host.HostControl;
        }

        private void ReleaseInitialFocusIfStolen()
        {
            if (_host is null)
            {
                return;
            }

            // Drop keyboard focus unless the mouse is over this view.
            if (!IsMouseOver && IsKeyboardFocusWithin)
            {
                Keyboard.ClearFocus();
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // After Dispose the teardown has already run, so there is nothing left to release.
            if (_isDisposed)
            {
                return;
            }
            TeardownEditor();
        }

        /// <summary>
        /// Reopens the host with a full config built from every current property, so a change to
        /// any one of them resends them all. Does nothing before the host exists; BuildHost calls
        /// this again once it does.
        /// </summary>
        private void ApplyCurrentConfig()
        {
            if (_host is null)
            {
                return;
            }

            // If the host factory would now pick a different host for the language, tear the
            // current one down and rebuild. Happens when the caller flips the language and
            // there's no common host.
            if (!_hostFactory.Matches(_host, LanguageId))
            {
                // BuildHost calls back into this method with the new host, so returning here keeps
                // the host from being opened twice.
                TeardownEditor();
                BuildHost();
                return;
            }

            // A null Code opens as empty text, and an empty or null Watermark falls back to the
            // localized default.
            _host.Open(new CodeEditorHostConfig
            {
                Text = Code ?? string.Empty,
                LanguageId = LanguageId,
                Watermark = string.IsNullOrEmpty(Watermark) ? LocalizationResources.strings.CodeEditorWatermark : Watermark,
                Arguments = Arguments,
                ImportedNamespaces = ImportedNamespaces
            });

            ApplyMultilineChrome();

            var syntaxEditor = _host.Editor;
            if (syntaxEditor is not null)
            {
                // Read-only is set on the editor directly after Open, not passed in the config.
                syntaxEditor.IsDocumentReadOnly = IsReadOnly;
            }

            ScheduleViewportRecalc();
        }

        /// <summary>
        /// Runs after each Open in this control and sets the same margins, tab and scrolling
        /// options for every language.
        /// </summary>
        private void ApplyMultilineChrome()
        {
            var syntaxEditor = _host?.Editor;
            if (syntaxEditor is null)
            {
                return;
            }

            // Show line numbers
            syntaxEditor.IsLineNumberMarginVisible = true;
            syntaxEditor.IsSelectionMarginVisible = true;
            syntaxEditor.AreLineModificationMarksVisible = true;
            syntaxEditor.AcceptsTab = true;
            syntaxEditor.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            syntaxEditor.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            syntaxEditor.IsDelimiterHighlightingEnabled = true;
            syntaxEditor.IsOutliningMarginVisible = false;
        }

        /// <summary>
        /// Sets an estimate from a fixed line height, then queues a measured correction. For
        /// example, VisibleLines 5 gives 5 × 20 + 6 = 106 until layout runs.
        /// </summary>
        private void ApplyViewportHeight()
        {
            if (FillHeight)
            {
                // Sentinel: view picks up the parent column's height. The recalc path
                // sees FillHeight and bails so the column-driven height wins.
                ViewportHeight = double.NaN;
                return;
            }

            ViewportHeight = (VisibleLines * DefaultLineHeightFallback) + ChromeVerticalPadding;
            // This does nothing while there is no host, so before Loaded only the estimate
            // applies; BuildHost calls this method again.
            ScheduleViewportRecalc();
        }
        /// <summary>
        /// Queues a single RecalculateViewportHeight for the next LayoutUpdated; it does nothing
        /// without a host or while a recalc is already pending.
        /// </summary>
        private void ScheduleViewportRecalc()
        {
            if (_viewportRecalcPending || _host is null)
            {
                return;
            }

            _viewportRecalcPending = true;
            LayoutUpdated += OnLayoutUpdatedForViewport;
        }

        private void OnLayoutUpdatedForViewport(object sender, EventArgs e)
        {
            // Unsubscribes first, because LayoutUpdated fires after every layout pass and the
            // recalculation may queue itself again.
            LayoutUpdated -= OnLayoutUpdatedForViewport;
            _viewportRecalcPending = false;
            RecalculateViewportHeight();
        }

        /// <summary>
        /// Replaces the estimate using the editor's real line height plus the chrome, which is
        /// taken as the gap between the current ViewportHeight and the measured text area.
        /// </summary>
        private void RecalculateViewportHeight()
        {
            if (FillHeight)
            {
                return;
            }

            var view = _host?.Editor?.ActiveView;
            if (view is null)
            {
                return;
            }

            var lineHeight = view.DefaultLineHeight;
            var actualTextAreaHeight = view.TextAreaSize.Height;

            // These are zero until the editor has measured itself, so the check is retried on a
            // later layout, but only while the view is visible, so a hidden view stops requeuing.
            if (lineHeight <= 0 || actualTextAreaHeight <= 0)
            {
                if (IsVisible)
                {
                    ScheduleViewportRecalc();
                }
                return;
            }

            // chrome = border + scrollbar + padding on top of the text area
            var chrome = ViewportHeight - actualTextAreaHeight;
            // Example: ViewportHeight 206 and a text area of 198 give chrome 8; with VisibleLines
            // 10 and a line height of 17, the desired height is 170 + 8 + 2 = 180.
            var desiredHeight = (VisibleLines * lineHeight) + chrome + LineFitSlack;

            // The half-unit tolerance ends the cycle: each resize queues another check, and once
            // the height changes by less than 0.5 no further pass is queued.
            if (Math.Abs(desiredHeight - ViewportHeight) > 0.5)
            {
                ViewportHeight = desiredHeight;
                ScheduleViewportRecalc();
            }
        }

        /// <summary>
        /// Cut, copy and paste use the standard application commands, and their gesture strings are
        /// only display labels; comment and uncomment use the editor's own commands.
        /// </summary>
        private ContextMenu BuildContextMenu()
        {
            var contextMenu = new ContextMenu();
            contextMenu.Items.Add(BuildCommandMenuItem(LocalizationResources.strings.CaptionCut, ApplicationCommands.Cut, "Ctrl+X"));
            contextMenu.Items.Add(BuildCommandMenuItem(LocalizationResources.strings.CaptionCopy, ApplicationCommands.Copy, "Ctrl+C"));
            contextMenu.Items.Add(BuildCommandMenuItem(LocalizationResources.strings.CaptionPaste, ApplicationCommands.Paste, "Ctrl+V"));
            contextMenu.Items.Add(new Separator());
            contextMenu.Items.Add(BuildCommandMenuItem(LocalizationResources.strings.CodeEditorCommentLines, EditorCommands.CommentLines));
            contextMenu.Items.Add(BuildCommandMenuItem(LocalizationResources.strings.CodeEditorUncommentLines, EditorCommands.UncommentLines));

            return contextMenu;
        }

        /// <summary>
        /// CommandTarget sends the command to the host editor instead of to whatever holds focus;
        /// it is null when there is no host.
        /// </summary>
        private MenuItem BuildCommandMenuItem(string header, ICommand command, string gestureText = null)
        {
            var menuItem = new MenuItem
            {
                Header = header,
                Command = command,
                CommandTarget = _host?.Editor
            };
            if (!string.IsNullOrEmpty(gestureText))
            {
                menuItem.InputGestureText = gestureText;
            }
            return menuItem;
        }

        private void OnHostTextChanged(object sender, EventArgs e)
        {
            ScheduleViewportRecalc();
            var text = _host?.GetText() ?? string.Empty;
            // Setting Code here re-enters OnCodeChanged, which finds the host text equal to the
            // new value and skips SetEditorText, so typing does not loop back into the editor.
            Code = text;
            CodeChanged?.Invoke(this, new CodeCommittedEventArgs(text));
        }

        private void OnHostTextCommitted(object sender, EventArgs e)
        {
            CodeCommitted?.Invoke(this, new CodeCommittedEventArgs(_host?.GetText() ?? string.Empty));
        }

        // Pressing Escape hands focus to the next control.
        private void OnEditorPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Escape)
            {
                return;
            }

            MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            // Marking the key handled keeps the editor from also acting on Escape.
            e.Handled = true;
        }

        /// <summary>
        /// Sends Code set from outside into the host only when it differs from the current text,
        /// which also ignores values the editor itself just produced. Before the host exists the
        /// value is only stored, and the initial Open in ApplyCurrentConfig carries it to the
        /// editor.
        /// </summary>
        private static void OnCodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not CodeEditorView view || view._host is null)
            {
                return;
            }

            var current = view._host.GetText();
            var desired = (string)e.NewValue ?? string.Empty;
            if (current != desired)
            {
                view.SetEditorText(desired);
            }
        }

        private void SetEditorText(string text)
        {
            if (_host is null)
            {
                return;
            }

            _host.SetText(text);
            ScheduleViewportRecalc();
        }

        private static void OnLanguageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CodeEditorView view)
            {
                view.ApplyCurrentConfig();
            }
        }

        private static void OnArgumentsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CodeEditorView view)
            {
                view.ApplyCurrentConfig();
            }
        }

        private static void OnImportedNamespacesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CodeEditorView view)
            {
                view.ApplyCurrentConfig();
            }
        }

        /// <summary>
        /// Unlike the other property handlers, this one sets the editor flag directly instead of
        /// reopening the host.
        /// </summary>
        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CodeEditorView view)
            {
                var syntaxEditor = view._host?.Editor;
                if (syntaxEditor is not null)
                {
                    syntaxEditor.IsDocumentReadOnly = (bool)e.NewValue;
                }
            }
        }

        private static void OnWatermarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CodeEditorView view)
            {
                view.ApplyCurrentConfig();
            }
        }

        /// <summary>
        /// Both VisibleLines and FillHeight go through ApplyViewportHeight, which chooses between
        /// the NaN fill mode and a line-based estimate.
        /// </summary>
        private static void OnVisibleLinesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CodeEditorView view)
            {
                view.ApplyViewportHeight();
            }
        }

        private static void OnFillHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CodeEditorView view)
            {
                view.ApplyViewportHeight();
            }
        }

        /// <summary>
        /// Undoes BuildHost: it drops any queued recalc, detaches the handlers, disposes and clears
        /// the host, then empties the content slot. It also runs when _host is null, so repeated
        /// calls are allowed.
        /// </summary>
        private void TeardownEditor()
        {
            LayoutUpdated -= OnLayoutUpdatedForViewport;
            _viewportRecalcPending = false;

            if (_host is not null)
            {
                _host.TextChanged -= OnHostTextChanged;
                _host.TextCommitted -= OnHostTextCommitted;
                var syntaxEditor = _host.Editor;
                if (syntaxEditor is not null)
                {
                    syntaxEditor.PreviewKeyDown -= OnEditorPreviewKeyDown;
                }
                _host.Dispose();
                _host = null;
            }

            EditorHost.Content = null;
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            // The flag makes repeated Dispose calls return early, and removing Loaded means a
            // disposed view never builds another host.
            _isDisposed = true;

            Loaded -= OnLoaded;
            Unloaded -= OnUnloaded;
            DataContextChanged -= OnDataContextChanged;
            PreviewMouseWheel -= OnPreviewMouseWheel;

            TeardownEditor();
        }

        // When the editor can scroll vertically, it handles the wheel itself.
        // Otherwise forward the wheel to the parent so the outer dialog scrolls.
        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Skips events that are already handled or that arrive before a host editor exists.
            if (e.Handled || _host?.Editor is not { } editor)
            {
                return;
            }

            // Ctrl+wheel is marked handled here, so neither the editor nor the parent scrolls on
            // it.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                e.Handled = true;
                return;
            }

            var hasInternalScrollTarget = HasScrollableVerticalScrollBar(editor);
            if (hasInternalScrollTarget)
            {
                return;
            }

            e.Handled = true;
            // The event is raised again as a bubbling MouseWheel from this control, so ancestors
            // such as an outer scroll viewer receive it, while the original, now handled, does not
            // reach the editor.
            RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = this
            });
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns true at the first vertical ScrollBar
        /// whose range is above 0.5. A zero range means the content fits, so the wheel is passed to
        /// the parent.
        /// </summary>
        private static bool HasScrollableVerticalScrollBar(DependencyObject root)
        {
            if (root is System.Windows.Controls.Primitives.ScrollBar scrollBar
                && scrollBar.Orientation == System.Windows.Controls.Orientation.Vertical)
            {
                return (scrollBar.Maximum - scrollBar.Minimum) > 0.5;
            }

            var childCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(root);
            for (var i = 0; i < childCount; i++)
            {
                if (HasScrollableVerticalScrollBar(System.Windows.Media.VisualTreeHelper.GetChild(root, i)))
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Raised from <see cref="CodeEditorView.CodeChanged"/> and <see cref="CodeEditorView.CodeCommitted"/>.
    /// </summary>
    public sealed class CodeCommittedEventArgs : EventArgs
    {
        public CodeCommittedEventArgs(string code)
        {
            Code = code;
        }

        public string Code { get; }
    }
}
