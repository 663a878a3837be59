/*
 * Exposes Progress and CornerRadius as dependency properties, so the countdown markup can be bound
 * and styled from XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace UiPath.ClipboardAI.Controls.Ribbon
{
    internal partial class StepCountdownControl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so it defaults to 0.0 and setting it marks neither layout
        /// nor render as invalid.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.Register(nameof(Progress), typeof(double),
                typeof(StepCountdownControl));

        /// <summary>
        /// Defaults to a zero radius; a change forces a new measure pass and a redraw.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius),
                typeof(StepCountdownControl), new FrameworkPropertyMetadata(new CornerRadius(),
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsRender));

        public StepCountdownControl()
        {
            InitializeComponent();
        }

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}
