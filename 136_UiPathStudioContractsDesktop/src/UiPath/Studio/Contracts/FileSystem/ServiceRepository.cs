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
}
