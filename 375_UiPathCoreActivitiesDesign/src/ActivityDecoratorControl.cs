/*
 * A ContentControl that adds no behavior of its own; its look comes from a theme style keyed to
 * this exact type.
 */
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Windows;
using System.Windows.Controls;
using VisualBasic = Microsoft.VisualBasic;


namespace UiPath.Core.Activities.Design
{
    public class ActivityDecoratorControl : ContentControl
    {
        static ActivityDecoratorControl()
        {
            // Without this override, WPF would apply ContentControl's default style instead.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActivityDecoratorControl), new FrameworkPropertyMetadata(typeof(ActivityDecoratorControl)));
        }

        public ActivityDecoratorControl()
        {
        }
    }
}
