/*
 * Builds the hint text shown on a target-indicating activity designer. A noun is picked from the
 * activity's type. The wording then depends on whether the activity is a trigger and on the kind
 * of container it sits in, as found through TargetHelper. A null value gives an empty string.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Globalization;
using System.Windows.Data;

using UiPath.Core.Activities.Design.Helpers;

namespace UiPath.Core.Activities.Design
{
    public class ModelItemToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var model = value as ModelItem;
            if (value == null) return string.Empty;

            var target = "element";

            var currentValue = model.GetCurrentValue();
            // The checks run in this order, so an activity that is both an image activity and a
            // window type is labelled screenshot.
            if (currentValue is IImageActivity)
            {
                target = "screenshot";
            }
            else if (currentValue is IWindowContainer || currentValue is BaseWindow || currentValue is CloseWindow)
            {
                target = "window";
            }
            else if (currentValue is IBrowserContainer)
            {
                target = "browser";
            }

            if (currentValue is TriggerActivity)
            {
                return string.Format("Indicate {0} on screen", target);
            }

            // Example: an element activity inside an IWindowContainer yields "Indicate element
            // inside window", and inside an ElementScope it yields "Container element".
            if (TargetHelper.IsInContainer(model))
            {
                var container = TargetHelper.GetParentContainer(model).GetCurrentValue() as Activity;

                if (container is IWindowContainer)
                {
                    if (target == "window") return "Target is window";
                    return string.Format("Indicate {0} inside window", target);
                }
                else if (container is IBrowserContainer)
                {
                    return string.Format("Indicate {0} inside browser", target);
                }
                else if (container is ElementScope)
                {
                    if (target == "screenshot") return "Indicate image inside container";
                    if (target == "window") return "Window is container";
                    return "Container element";
                }
            }

            // Also reached when the activity is not in a container, or when the container is none
            // of the three handled kinds.
            return string.Format("Indicate {0} on screen", target);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
