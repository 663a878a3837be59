/*
 * Holds a fixed, read-only list of 29 table-and-column pairs. They run from AspNetUsers profile
 * and credential columns to tokens, client secrets, data protection keys, grants, settings and
 * login-attempt details.
 */
namespace DataMigrator.Cli.Database;

internal static class MaskedIdentityData
{
    /// <summary>
    /// A table appears once for each listed column, so AspNetUsers has 14 entries. AsReadOnly wraps
    /// the list, so callers cannot add or remove pairs through this field. The tuple element names
    /// only label the two strings.
    /// </summary>
    internal static readonly IReadOnlyList<(string tableName, string columnName)> MaskedTableAndColumn = new List<(string tableName, string columnName)>
    {
        ("AspNetUsers", "UserName"),
        ("AspNetUsers", "NormalizedUserName"),
        ("AspNetUsers", "Email"),
        ("AspNetUsers", "NormalizedEmail"),
        ("AspNetUsers", "PasswordHash"),
        ("AspNetUsers", "PhoneNumber"),
        ("AspNetUsers", "Name"),
        ("AspNetUsers", "Surname"),
        ("AspNetUsers", "CompanyName"),
        ("AspNetUsers", "JobTitle"),
        ("AspNetUsers", "DisplayName"),
        ("AspNetUsers", "DirectoryUsername"),
        ("AspNetUsers", "Department"),
        ("AspNetUsers", "City"),
        ("AspNetUserTokens", "Value"),
        ("ClientSecrets", "Value"),
        ("DataProtectionKeys", "Xml"),
        ("DirectoryConnections", "Configuration"),
        ("DirectoryConnections", "EncryptedConfiguration"),
        ("ExternalIdentityProviders", "ClientSecret"),
        ("ExternalIdentityProviders", "EncryptedClientSecret"),
        ("Ledger", "CustomData"),
        ("PersistedGrants", "Data"),
        ("Rules", "Definition"),
        ("Settings", "Value"),
        ("SigningCredentials", "EncryptedValue"),
        ("UserLoginAttempts", "UserNameOrEmailAddress"),
        ("UserLoginAttempts", "ClientIpAddress"),
        ("UserLoginAttempts", "BrowserInfo")
    }.AsReadOnly();
}
