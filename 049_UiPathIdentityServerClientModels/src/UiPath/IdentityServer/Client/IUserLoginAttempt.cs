namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// UserLoginAttempt operations.
    /// </summary>
    public partial interface IUserLoginAttempt
    {
    }
}
