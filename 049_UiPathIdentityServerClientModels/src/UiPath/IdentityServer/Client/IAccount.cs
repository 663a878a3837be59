namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Account operations.
    /// </summary>
    public partial interface IAccount
    {
    }
}
