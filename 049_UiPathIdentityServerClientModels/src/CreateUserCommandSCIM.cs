namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// The body of a SCIM user creation: the user as it is to be stored.
    /// </summary>
    public partial class CreateUserCommandSCIM : SCIMUserDTO
    {
    }
}
