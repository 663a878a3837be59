/*
 * Abstracts reading and replacing one stored OfflineSession value.
 */
namespace UiPath.Oidc;

internal interface IOfflineSessionStore
{
    OfflineSession Get();
    void Set(OfflineSession value);
}
