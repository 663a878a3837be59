namespace UiPath.Orchestrator.ResourceCatalog.Dto
{
    /// <summary>
    /// An entity before and after an update, as an update event carries it.
    /// </summary>
    public class EntityUpdatedDto<T>
    {
        public T Old { get; set; }
        public T New { get; set; }
    }
}
