namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// The ScimUsers API accessor.
    /// </summary>
    public interface IScimUsers : IScimUsersAsync
    {
    }
}
