/*
 * Header name sent to APIM; its value holds the IP range bypass secret.
 */
namespace UiPath.Solutions.Core.Abstractions;

public static class ApimHeaders
{
    public const string IpRangeBypass = "X-UiPath-S2S-IpRange";
}
