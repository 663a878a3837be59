namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// Resolves the studio's registered services; the host implements it.
    /// </summary>
    public interface IServiceResolver
    {
        T ResolveType<T>();
    }
}
