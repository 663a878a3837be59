/*
 * Selects whether a directory search returns users, groups, or both.
 */
namespace UiPath.IdentityServer.Directory.Active;

public enum SearchContext
{
    All,
    Users,
    Groups
}
