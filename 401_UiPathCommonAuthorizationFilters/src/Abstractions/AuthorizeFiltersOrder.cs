namespace UiPath.Common.Authorization.Abstractions;

/// <summary>
/// The order in which the authorization filters run.
/// </summary>
public enum AuthorizeFiltersOrder
{
    AuthorizeUserByGroupMemberships = 0,
}
