/*
 * Decides whether a string design property names a loop iteration variable of its parent activity.
 */
using System.Activities.Presentation.Model;
using System.Activities.ViewModels.Attributes;
using System.ComponentModel;
using System.Linq;

namespace System.Activities.DesignViewModels;


internal static class DesignPropertyHelper
{
    public static bool IsIterator(this DesignProperty property, IDesignerPropertiesViewModel parent)
    {
        if (parent == null)
            return false;

        if (property.PropertyType != typeof(string))
            return false;

        // The first test looks for an IteratorAttribute on the same-named CLR property of the
        // parent view model's type.
        var attribute = TypeDescriptor.GetProperties(parent.GetType())
            ?.Find(property.Name, false)?.Attributes
            ?.OfType<IteratorAttribute>().FirstOrDefault();

        if (attribute != null)
            return true;

        var v = property.Value as string;
        if (v != null)
        {
            // Otherwise the value is compared with the name of the argument declared on the
            // activity's Body delegate. Any missing link in that chain yields null, and therefore
            // false.
            var bodyArgument = parent.ModelItem.Properties["Body"]?.Value
            ?.Properties[nameof(ActivityFunc<InArgument, OutArgument>.Argument)]?.Value
            ?.Properties[nameof(DelegateInArgument<object>.Name)]?.Value;
            if (bodyArgument?.GetCurrentValue() as string == v)
                return true;
        }

        return false;
    }
}
