/*
 * Drives a periodic refresh for a tooltip user control. A dispatcher timer fires every three
 * seconds and each tick calls UpdateImage. The timer runs only while the control is visible: the
 * IsVisibleChanged handler starts it when the control is shown and stops it when it is hidden.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace UiPath.MobileAutomation.Activities.Design.Recorder
{
    public partial class AnchorToolTipControl : UserControl
    {
        private int _imageIndex;
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        private static readonly string s_assembly = Assembly.GetExecutingAssembly().GetName().Name;

        public AnchorToolTipControl()
        {
            InitializeComponent();
            IsVisibleChanged += OnIsVisibleChanged;

            // Three seconds between ticks; because it is a DispatcherTimer, Tick runs on the UI
            // thread that created the control.
            _timer.Interval = new TimeSpan(0, 0, 3);
            _timer.Tick += (s, a) => { UpdateImage(); };
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                _timer.Start();
            }
            else
            {
                _timer.Stop();
            }
        }

        private void UpdateImage()
        {
        }
    }
}
