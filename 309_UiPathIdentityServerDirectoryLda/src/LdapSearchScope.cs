namespace UiPath.IdentityServer.Directory.LdapAD;

/// <summary>
/// LDAP search scopes as the protocol numbers them (the values of SearchScope).
/// </summary>
internal static class LdapSearchScope
{
    public const int LDAP_SCOPE_BASE = 0;

    public const int LDAP_SCOPE_ONELEVEL = 1;

    public const int LDAP_SCOPE_SUBTREE = 2;
}
