namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// The ScimGroups API accessor.
    /// </summary>
    public interface IScimGroups : IScimGroupsAsync
    {
    }
}
