/*
 * Loads, saves and clears a cached OIDC token set; loading may yield null.
 */
using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.Services.Auth;
internal interface ITokenCacheHelper
{
    Task<OidcTokenCache?> LoadAsync();

    Task SaveAsync(OidcTokenCache dto);

    void Clear();
}
