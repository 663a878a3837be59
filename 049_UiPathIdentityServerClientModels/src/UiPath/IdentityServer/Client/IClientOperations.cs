namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Client operations.
    /// </summary>
    public partial interface IClientOperations
    {
    }
}
