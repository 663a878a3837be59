/*
 * Selects users or groups in searches and resolution; User is the zero value.
 */
namespace UiPath.IdentityServer.Directory.Abstractions.DataContracts
{
    public enum DirectoryEntityType
    {
        User,
        Group
    }
}
