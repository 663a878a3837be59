/*
 * Missing token data or a missing inner token counts as needing refresh. The check uses the
 * current UTC time unless a time is given.
 */
using System;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class JwtTokenDataExtensions
    {
        public static bool IsRefreshRequired(this JwtTokenData token, DateTime? now = null) => token?.Token?.IsRefreshRequired(now ?? DateTime.UtcNow) ?? true;
    }
}
