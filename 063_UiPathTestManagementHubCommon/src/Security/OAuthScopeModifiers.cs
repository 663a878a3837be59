/*
 * Scope access kinds: Read is zero and so the default; Write is one.
 */
namespace UiPath.TestManagementHub.Common.Security;

public enum OAuthScopeModifiers
{
    Read,

    Write,
}
