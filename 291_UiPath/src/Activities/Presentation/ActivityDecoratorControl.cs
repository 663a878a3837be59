/*
 * A content control that overrides its default style key with its own type, so WPF applies a theme
 * style keyed to it instead of ContentControl's.
 */
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Activities.Presentation
{
    public class ActivityDecoratorControl : ContentControl
    {
        static ActivityDecoratorControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActivityDecoratorControl),
                                                     new FrameworkPropertyMetadata(typeof(ActivityDecoratorControl)));
        }
    }
}
