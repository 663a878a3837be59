namespace UiPath.Studio.Contracts.Entities
{
    /// <summary>
    /// The entities kept with the open project (its local data service entities); the project
    /// models are handed it when they are made.
    /// </summary>
    public interface ILocalEntitiesService
    {
    }
}
