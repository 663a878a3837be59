/*
 * Claim type names for tokens and identities. The first group holds token and user-name claims;
 * the second mixes standard JWT names such as sub, iss, exp and sid with custom ones.
 */
namespace UiPath.TestManagementHub.Common.Security;

public static class TMHClaims
{
    public const string ClaimIdToken = "id_token";
    /// <summary>
    /// The value is bearer_token, not access_token, so the constant name and the claim string
    /// differ.
    /// </summary>
    public const string ClaimAccessToken = "bearer_token";
    public const string ClaimPrtId = "prt_id";
    public const string ClaimHostTenant = "host";
    public const string ClaimFirstName = "first_name";
    public const string ClaimLastName = "last_name";
    public const string ClaimName = "name";
    //TMH claims
    public const string ClaimTmhSub = "sub";
    public const string ClaimTmhEmail = "email";
    /// <summary>
    /// The tm. prefix marks custom claims, e.g. tm.uid and tm.tid; tm_s2s uses an underscore
    /// instead, so these names can't be built by prefixing.
    /// </summary>
    public const string ClaimTmhNameIdentifier = "tm.uid";
    public const string ClaimTmhPreferredName = "preferred_username";
    public const string ClaimTmhIssuer = "iss";
    public const string ClaimTmhTenant = "tm.tid";
    public const string ClaimTmhSid = "sid";
    public const string ClaimTmhClientId = "client_id";
    public const string ClaimTmhSessionState = "session_state";
    public const string ClamTmhExp = "exp";
    public const string ClaimTmhSessionId = "tm.sid";
    public const string ClaimTmhBypassScopeValidation = "tm.bypscpval";
    public const string ClaimTmhS2S = "tm_s2s";
    public const string ClaimIdentityTmh = "tmh";
}
