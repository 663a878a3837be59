/*
 * A directory group with the fixed object type name "DirectoryGroup", a settable display name and
 * an email.
 */
namespace UiPath.IdentityServer.Directory.Abstractions.DataContracts
{
    public sealed class DirectoryGroup : DirectoryEntity
    {
        public override string ObjectType => "DirectoryGroup";

        public override string DisplayName { get; set; }

        public string Email { get; set; }
    }

}
