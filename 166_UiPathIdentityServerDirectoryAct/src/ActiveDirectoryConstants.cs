/*
 * Names the LDAP attributes and values that the search-result checks and conversions read, and
 * PropertyNames collects the attributes a search needs to load.
 */
namespace UiPath.IdentityServer.Directory.Active;

public static class ActiveDirectoryConstants
{
    public const string ObjectSid = "objectSid";

    public const string ObjectClass = "objectClass";

    public const string AccountName = "sAMAccountName";

    public const string Name = "name";

    public const string FirstName = "givenName";

    public const string LastName = "sn";

    public const string EmailAddress = "mail";

    public const string GroupClass = "group";

    public const string GroupType = "groupType";

    /// <summary>
    /// SID prefix that the GroupPrincipal overload of IsAllowed rejects, compared
    /// case-insensitively.
    /// </summary>
    public const string BuiltInSids = "S-1-5-32-";

    public const string UserDisabled = "userAccountControl:1.2.840.113556.1.4.803:=2";

    public static readonly string[] PropertyNames = new[]
    {
        ObjectSid,
        ObjectClass,
        AccountName,
        Name,
        FirstName,
        LastName,
        EmailAddress,
        GroupType
    };
}
