namespace UiPath.Studio.Plugin.Workflow.Shared.ScopedActivities
{
    /// <summary>
    /// Loads the activities that are offered only inside a given scope activity (the toolbox hands
    /// it to the activity recommendations' search location).
    /// </summary>
    public interface IScopedActivitiesLoader
    {
    }

    /// <summary>
    /// Loads the activities that are offered only inside their scope and nowhere else.
    /// </summary>
    public interface IExclusiveScopedActivitiesLoader
    {
    }
}
