namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Partition operations.
    /// </summary>
    public partial interface IPartition
    {
    }
}
