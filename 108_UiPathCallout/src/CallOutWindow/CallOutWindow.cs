/*
 * A borderless, transparent WPF window that hosts the callout control and moves it next to a
 * target. The constructor sizes the window from the style plus a margin on each side, builds the
 * control and subscribes to the form's load events, which drive two manual-reset events.
 * RenderOffScreen shows the window past the virtual screen so its content can load unseen.
 * Reposition then takes its position from CalloutTargetAdapter and, when waiting is enabled,
 * blocks until the form reports its first load before moving the window.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using UiPath.Callout.Interface;

namespace UiPath.Callout.CallOutWindow
{
    public class CallOutWindow : Window
    {
        private readonly CallOutControl _callOutControl;
        private readonly CallOutControlStyle _callOutControlStyle;
        private readonly bool _isWaitForCallourRenderComplete;
        /// <summary>
        /// Set by FirstLoadDone and never reset; Reposition waits on it.
        /// </summary>
        private readonly ManualResetEvent _firstFormLoad = new ManualResetEvent(false);
        /// <summary>
        /// Tracks whether the current form load has finished: it is reset on FormLoading and set on
        /// FormLoaded.
        /// </summary>
        private readonly ManualResetEvent _formLoad = new ManualResetEvent(false);

        public CallOutWindow(IFormView formOperations, CallOutControlStyle callOutControlStyle,
            bool isWaitForCallourRenderComplete)
        {
            _isWaitForCallourRenderComplete = isWaitForCallourRenderComplete;
            _callOutControlStyle = callOutControlStyle;
            // Must follow the style assignment above, which it reads, and must precede building
            // the control, which is given the Width and Height set here.
            SetWindowProperties();
            _callOutControl = new CallOutControl(Width, Height, formOperations,
                callOutControlStyle);
            formOperations.FormLoaded += FormOperations_FormLoaded;
            formOperations.FormLoading += FormOperations_FormLoading;
            formOperations.FirstLoadDone += FormOperations_FirstLoadDone;
            var canvasControl = _callOutControl.GetUiContent();
            Loaded += CallOutWindow_Loaded;
            Content = canvasControl;
        }

        private void FormOperations_FirstLoadDone(object sender, EventArgs e)
        {
            _firstFormLoad.Set();
        }

        private void FormOperations_FormLoading(object sender, EventArgs e)
        {
            _formLoad.Reset();
        }

        private void FormOperations_FormLoaded(object sender, EventArgs e)
        {
            _formLoad.Set();
        }

        private void CallOutWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded, which WPF raises after the window's native handle exists.
            WindowHelper.MakeToolWindow(this);
        }

        private void SetWindowProperties()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            // With a transparent background only the drawn callout is visible. WPF allows
            // AllowsTransparency only together with WindowStyle None, which is set above.
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            WindowStartupLocation = WindowStartupLocation.Manual;
            // With the default style this gives 246 + 2*5 = 256 high and 400 + 2*5 = 410 wide.
            Height = (_callOutControlStyle.Height + (2 * _callOutControlStyle.ControlMargin));
            Width = (_callOutControlStyle.Width + (2 * _callOutControlStyle.ControlMargin));
        }

        internal void Reposition(System.Drawing.Rectangle target, double calloutWidth, double calloutHeight,
            System.Drawing.Rectangle screenWorkArea)
        {
            // Keeps a ControlMargin border on each side of the callout, e.g. a 300x200 callout
            // gives a 310x210 window.
            Width = calloutWidth + 2 * _callOutControlStyle.ControlMargin;
            Height = calloutHeight + 2 * _callOutControlStyle.ControlMargin;
            // The work area is scaled by Utils.GetScaledRectangle before the adapter tests
            // candidate positions against it.
            var screen = Utils.GetScaledRectangle(screenWorkArea);
            var position = CalloutTargetAdapter
                .Adapter()
                .WithCalloutSize((int) calloutWidth, (int) calloutHeight)
                .WithScreenSize(screen)
                .Targeting(target)
                .Adapt();
            Trace.WriteLine($"Received target from TargetAdapter: {position}");

            if (_isWaitForCallourRenderComplete)
            {
                // Blocks the calling thread until FirstLoadDone has fired. Because the event is
                // never reset, later calls return at once.
                _firstFormLoad.WaitOne();
            }

            Left = position.CalloutRectangle.Left;
            Top = position.CalloutRectangle.Top;
            _callOutControl.CalloutAnchorPoint = Utils.ToWindowsPoint(position.AnchorPoint);
            _callOutControl.Direction = position.Direction;
            // Resizing returns a fresh canvas, which is assigned as Content so the new anchor and
            // direction are shown.
            var canvas = _callOutControl.Resize(calloutWidth, calloutHeight);
            Content = canvas;
        }

        internal void RenderOffScreen()
        {
            var screenWidthWindow = SystemParameters.VirtualScreenWidth;
            // One window width past the right end of the virtual screen, so the window is shown
            // and loads but cannot be seen.
            Left = screenWidthWindow + Width;
            Top = 0;
            Show();
        }

        internal void SetBackgroundColor(Color bgColor)
        {
            _callOutControl.SetBackgroundColor(bgColor);
        }
    }
}
