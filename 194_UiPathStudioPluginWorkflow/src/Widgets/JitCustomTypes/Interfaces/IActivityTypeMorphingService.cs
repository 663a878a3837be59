using System.Activities;
using System.Activities.Presentation.Model;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;

/// <summary>
/// Changes the type argument of a generic activity in the designer: builds the new activity with
/// the factory, carries the old one's property values over and puts it in the old one's place.
/// </summary>
public interface IActivityTypeMorphingService
{
    /// <param name="activity">The activity's model item.</param>
    /// <param name="typeArgument">The new type argument.</param>
    /// <param name="activityFactory">Makes the new activity from the old one and the type argument.</param>
    /// <param name="onMorphed">Called with the new activity's model item, when given.</param>
    void MorphModelItem(ModelItem activity, Type typeArgument, Func<Activity, Type, Activity> activityFactory, Action<ModelItem> onMorphed = null);
}
