namespace UiPath.Studio.Contracts.FileSystem
{
    /// <summary>
    /// The order in which the file-system services registered with the extended file system are asked.
    /// </summary>
    public enum ServicePriority
    {
        Low,
        Default,
        High
    }

    /// <summary>
    /// The services registered with the extended file system, by type.
    /// </summary>
    public interface IServiceRepository
    {
    }

    /// <summary>
    /// A service that registers itself with the service repositories at the given priority and
    /// removes itself again.
    /// </summary>
    public interface IServiceRepositoryRegistration
    {
        void Register(ServicePriority priority);

        void Unregister();
    }
}
