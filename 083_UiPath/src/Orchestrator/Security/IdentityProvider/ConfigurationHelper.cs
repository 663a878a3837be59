/*
 * Builds the per-client configuration key suffixes "{clientId}.DisplayName" and
 * "{clientId}.JwtExpirationInSeconds".
 */
using System;

namespace UiPath.Orchestrator.Security.IdentityProvider
{
    internal static class ConfigurationHelper
    {
        public static string GetDisplayNameKey(Guid clientId) => string.Format("{0}.{1}", clientId, "DisplayName");
        public static string GetJwtExpirationInSecondsKey(Guid clientId) => string.Format("{0}.{1}", clientId, "JwtExpirationInSeconds");
    }
}
