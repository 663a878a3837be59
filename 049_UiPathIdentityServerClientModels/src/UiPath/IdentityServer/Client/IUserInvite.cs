namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// UserInvite operations.
    /// </summary>
    public partial interface IUserInvite
    {
    }
}
