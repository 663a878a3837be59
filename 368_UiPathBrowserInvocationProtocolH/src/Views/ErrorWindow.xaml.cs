/*
 * Code-behind for the error prompt: the close handler closes it, a hyperlink opens its target
 * through the shell, and a left-button drag moves it. ScaleValue is recomputed on every resize
 * from the actual size divided by windowHeight and windowWidth (250 by 355), using the same NaN
 * and 0.1 coercion as the consent window.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace UiPath.BrowserInvocation.ProtocolHandler.Views
{
    public partial class ErrorWindow
    {
        public static readonly DependencyProperty ScaleValueProperty = DependencyProperty.Register("ScaleValue", typeof(double), typeof(ConsentWindow), new UIPropertyMetadata(1.0, new PropertyChangedCallback(OnScaleValueChanged), new CoerceValueCallback(OnCoerceScaleValue)));

        public double ScaleValue
        {
            get { return (double)GetValue(ScaleValueProperty); }
            set { SetValue(ScaleValueProperty, value); }
        }

        /// <summary>
        /// Reference size for scaling; the next resize uses whatever values these fields hold.
        /// </summary>
        public float windowHeight = 250f;
        public float windowWidth = 355f;

        public ErrorWindow()
        {
            this.InitializeComponent();
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The URI is handed to the operating system to open with its default handler; Handled
            // stops the Hyperlink from navigating itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void ErrorWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private static object OnCoerceScaleValue(DependencyObject o, object value)
        {
            if (o is ErrorWindow mappedWindow)
                return mappedWindow.OnCoerceScaleValue((double)value);
            return value;
        }

        private static void OnScaleValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        { }

        protected virtual double OnCoerceScaleValue(double value)
        {
            // NaN maps to 1.0 and values under 0.1 are raised to 0.1.
            if (double.IsNaN(value))
                return 1.0f;

            value = System.Math.Max(0.1, value);

            return value;
        }

        private void SizeChanged(object sender, System.EventArgs e)
        {
            CalculateScale();
        }

        private void CalculateScale()
        {
            // Height 500 and width 710 give 2.0 on both axes; height 250 and width 710 give 1.0
            // and 2.0, and the smaller, 1.0, is used.
            var yScale = ActualHeight / this.windowHeight;
            var xScale = ActualWidth / this.windowWidth;
            double value = System.Math.Min(xScale, yScale);
            ScaleValue = (double)OnCoerceScaleValue(errorWindow, value);
        }
    }
}
