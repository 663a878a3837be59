namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// UserPartition operations.
    /// </summary>
    public partial interface IUserPartition
    {
    }
}
