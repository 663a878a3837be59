/*
 * A read-only snapshot of cached OIDC tokens. FromCache parses the cached identity token as a JWT
 * to get its issue time, expiry, issuer and a UserInfo built from its claims. ShouldRefresh
 * decides whether that identity token is due for renewal.
 */
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.Services.Auth;

internal class OidcTokenData
{
    public string RefreshToken { get; private init; }

    public TokenWithExpiration IdToken { get; private init; }

    public UserInfo UserInfo { get; private init; }

    public bool ShouldRefresh(DateTime dateTime)
    {
        // When the email is marked unverified, refresh is due once the token is at least one
        // minute old: issued at 10:00 and checked at 10:01 or later returns true. A missing
        // email_verified claim (null) or a missing IssuedAt does not trigger this rule.
        if (UserInfo.IsEmailVerified == false && IdToken.IssuedAt <= dateTime.AddMinutes(-1))
            return true;

        return IdToken.IsRefreshRequired(dateTime);
    }

    /// <summary>
    /// Returns null when there is no cache or no cached identity token, which OidcService treats as
    /// not logged in.
    /// </summary>
    public static OidcTokenData FromCache(OidcTokenCache cache)
    {
        if (cache?.IdToken == null)
            return null;

        var idToken = new JwtToken(cache.IdToken);

        return new OidcTokenData
        {
            IdToken = new TokenWithExpiration
            {
                Value = cache.IdToken,
                IssuedAt = idToken.IssuedAt == default ? null : idToken.IssuedAt,
                Expiration = idToken.ValidTo,
                Issuer = idToken.Issuer
            },
            RefreshToken = cache.RefreshToken,
            UserInfo = GetUserInfoFromIdToken(idToken)
        };
    }

    private static UserInfo GetUserInfoFromIdToken(JwtToken idToken)
    {
        var givenName = idToken.GetFromPayload<string>("given_name");
        var familyName = idToken.GetFromPayload<string>("family_name");
        var email = idToken.GetFromPayload<string>("email");
        var idp = idToken.Issuer.GetEnvironmentVersion();
            
        // When both given_name and family_name are blank, the "name" claim is placed in the
        // given-name field.
        if(string.IsNullOrWhiteSpace(givenName) && string.IsNullOrWhiteSpace(familyName))
            givenName = idToken.GetFromPayload<string>("name");

        var isEmailVerified = idToken.GetFromPayload<bool?>("email_verified");
        return new UserInfo(givenName, familyName, email, idp, isEmailVerified);
    }
}
