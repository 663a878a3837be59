namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// User operations.
    /// </summary>
    public partial interface IUser
    {
    }
}
