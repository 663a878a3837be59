namespace UiPath.DocumentUnderstanding.Persistence
{
    /// <summary>
    /// The service's operation groups.
    /// </summary>
    public interface IUiPathWebApi
    {
        IBuckets Buckets { get; }

        IGenericTasks GenericTasks { get; }
    }
}
