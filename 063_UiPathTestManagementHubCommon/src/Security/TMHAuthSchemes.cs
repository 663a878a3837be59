/*
 * Authentication scheme names. Bearer and oidc are common names; the rest are custom strings, and
 * since schemes are looked up by name, registration and use must share these constants.
 */
namespace UiPath.TestManagementHub.Common.Security;

public static class TMHAuthSchemes
{
    public const string Cookie = "TMH.AUTH.COOKIE";
    public const string JwtBearer = "Bearer";
    public const string JwtOwn = "JWT_OWN";
    public const string JwtForeign = "JWT_FOREIGN";
    public const string JwtTaskCapture = "JWT_TASK_CAPTURE";
    public const string JwtS2S = "JWT_S2S";
    public const string DefaultChallengeScheme = "oidc";
}
