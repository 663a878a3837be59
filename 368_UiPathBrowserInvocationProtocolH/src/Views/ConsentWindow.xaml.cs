/*
 * Code-behind for the consent prompt. It shows the origin in lowercase and the code in two groups
 * of three digits, anchors itself to the bottom-right of the work area, and closes after 60
 * seconds. Allow sends Associate and the close button sends RejectCode, each through a fresh HTTP
 * client that uses the user's default credentials, and both then close the window. ScaleValue
 * follows the window size relative to a 480 by 280 layout and never drops below 0.1.
 */
using System;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using UiPath.BrowserInvocation.Shared.Utilities;
using UiPath.BrowserInvocation.Shared.Utilities.Interface;

namespace UiPath.BrowserInvocation.ProtocolHandler.Views
{
    public partial class ConsentWindow
    {
        internal int SecretNumber { get; private set; }

        internal string AppURL { get; private set; }

        private readonly DispatcherTimer timer;

        public static readonly DependencyProperty ScaleValueProperty = DependencyProperty.Register("ScaleValue", typeof(double), typeof(ConsentWindow), new UIPropertyMetadata(1.0, new PropertyChangedCallback(OnScaleValueChanged), new CoerceValueCallback(OnCoerceScaleValue)));

        public double ScaleValue
        {
            get { return (double)GetValue(ScaleValueProperty); }
            set { SetValue(ScaleValueProperty, value); }
        }

        public ConsentWindow(int secretNumber, string appURL)
        {
            SecretNumber = secretNumber;
            AppURL = appURL;
            timer = new DispatcherTimer();
            InitializeComponent();
            // The countdown starts in the constructor, before the window is shown.
            StartTimer();
            // appURL must not be null, because ToLower is called on it; Show builds this window
            // only for a non-empty domain.
            Domain.Text = appURL.ToLower();
            // The custom format fills ### ###, so 123456 is shown as 123 456.
            AccessCode.Content = secretNumber.ToString("### ###");
            Loaded += PositionWindow;
        }

        private void StartTimer()
        {
            timer.Tick += TimerTick;
            timer.Interval = new TimeSpan(0, 0, 60);
            timer.Start();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            // The timer stops and unsubscribes before closing, so this handler runs only once.
            var t = (DispatcherTimer)sender;
            t.Stop();
            t.Tick -= TimerTick;
            Close();
        }

        private void Allow_Click(object sender, RoutedEventArgs e)
        {
            var handler = new HttpClientHandler() { UseDefaultCredentials = true };
            // The client lives only for this call; the result of Associate is only logged, and the
            // window closes whether or not it succeeded.
            using (var httpClient = new HttpClient(handler))
            {
                var registerConsentCode = new RegisterConsentCode(httpClient, new ServiceProcessUtility());
                var allow = registerConsentCode.Associate(SecretNumber, AppURL);
                Log.Information<ConsentWindow>($"Allow button clicked for {AppURL} - Response boolean {allow}");
            }

            Close();
        }

        private void PositionWindow(object sender, RoutedEventArgs e)
        {
            var desktopWorkingArea = SystemParameters.WorkArea;
            // With a work area ending at x 1920 and a Width of 480, Left becomes 1440; the work
            // area excludes the taskbar.
            this.Left = desktopWorkingArea.Right - this.Width;
            this.Top = desktopWorkingArea.Bottom - this.Height;
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            var handler = new HttpClientHandler() { UseDefaultCredentials = true };

            using (var httpClient = new HttpClient(handler))
            {
                var registerConsentCode = new RegisterConsentCode(httpClient, new ServiceProcessUtility());
                var allow = registerConsentCode.RejectCode(SecretNumber, AppURL);
                Log.Information<ConsentWindow>($"Cancel/close button clicked for {AppURL} - Response boolean {allow}");
            }

            Close();
        }

        private static object OnCoerceScaleValue(DependencyObject o, object value)
        {
            // The static callback forwards to the virtual overload so that a subclass can change
            // the clamp.
            if (o is ConsentWindow mappedWindow)
                return mappedWindow.OnCoerceScaleValue((double)value);
            return value;
        }

        private static void OnScaleValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        { }

        protected virtual double OnCoerceScaleValue(double value)
        {
            // NaN becomes 1.0 and values under 0.1 are raised to 0.1; large values are kept.
            if (double.IsNaN(value))
                return 1.0f;

            value = Math.Max(0.1, value);

            return value;
        }

        private void SizeChanged(object sender, EventArgs e)
        {
            CalculateScale();
        }

        private void CalculateScale()
        {
            // A 720 by 420 window gives 1.5 on both axes; at 960 by 280 the smaller factor, 1.0,
            // wins, which keeps the content's proportions.
            double yScale = ActualHeight / 280f;
            double xScale = ActualWidth / 480f;
            double value = Math.Min(xScale, yScale);
            ScaleValue = (double)OnCoerceScaleValue(consentWindow, value);
        }

        private void ConsentWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is called only for the left button, because WPF throws when DragMove is
            // called without the left button held.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }
    }
}
