namespace UiPath.Core.Model.Query
{
    /// <summary>
    /// A query over the entities; paginated queries add the page bounds.
    /// </summary>
    public interface IQuery
    {
    }
}
