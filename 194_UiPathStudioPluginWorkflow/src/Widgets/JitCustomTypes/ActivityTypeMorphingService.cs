using System.Activities;
using System.Activities.Presentation.Model;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes;

/// <summary>
/// Replaces a generic activity in the designer by the same activity over another type argument.
/// The property values that the new activity can hold (same name, assignable type) are copied over;
/// the others are dropped. The replacement goes where the old activity was: in the property or the
/// collection that held it.
/// </summary>
internal sealed class ActivityTypeMorphingService : IActivityTypeMorphingService
{
    public void MorphModelItem(ModelItem activity, Type typeArgument, Func<Activity, Type, Activity> activityFactory, Action<ModelItem> onMorphed = null)
    {
        if (activity?.GetCurrentValue() is not Activity oldActivity || typeArgument == null || activityFactory == null)
        {
            return;
        }

        var newActivity = activityFactory(oldActivity, typeArgument);
        if (newActivity == null)
        {
            return;
        }

        CopyProperties(oldActivity, newActivity);

        ModelItem morphed = null;
        if (activity.Source != null)
        {
            morphed = activity.Source.SetValue(newActivity);
        }
        else if (activity.Parent is ModelItemCollection collection)
        {
            var index = collection.IndexOf(activity);
            if (index >= 0)
            {
                collection.RemoveAt(index);
                morphed = collection.Insert(index, newActivity);
            }
        }

        if (morphed != null)
        {
            onMorphed?.Invoke(morphed);
        }
    }

    private static void CopyProperties(Activity source, Activity target)
    {
        var targetProperties = target.GetType().GetProperties().Where(p => p.CanWrite).ToDictionary(p => p.Name);
        foreach (var sourceProperty in source.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
        {
            if (!targetProperties.TryGetValue(sourceProperty.Name, out var targetProperty))
            {
                continue;
            }
            var value = sourceProperty.GetValue(source);
            if (value == null || targetProperty.PropertyType.IsInstanceOfType(value))
            {
                targetProperty.SetValue(target, value);
            }
        }
    }
}
