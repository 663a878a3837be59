using System;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Turns literal paths to forward slashes; expressions are left as they are because their value
    /// is unknown at design time.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal static class FilePathHelpers
    {
        public static InArgument<string> GetNormalizedPath(this InArgument<string> argument)
        {
            if (argument != null && argument.Expression != null && argument.Expression.IsLiteral())
            {
                return argument.Expression.ToString().GetNormalizedPathInternal();
            }
            return argument;
        }

        public static InArgument<string> GetNormalizedPath(this DesignInArgument<string> argument)
        {
            // Non-literal values are returned unchanged.
            if (!argument.TryGetLiteralValue(out object obj))
            {
                return argument?.Value;
            }
            return ((string)obj).GetNormalizedPathInternal();
        }

        private static InArgument<string> GetNormalizedPathInternal(this string path)
        {
            if (!path.IsNullOrWhiteSpace())
            {
                // Each backslash becomes a forward slash, then a pair of slashes after a leading
                // network share prefix collapses once, so "a\\\\b" becomes "a/b", while three
                // slashes in a row leave two.
                path = path.Replace('\\', '/');
                var sharePrefix = path.StartsWith("//") ? "//" : string.Empty;
                path = sharePrefix + path.Substring(sharePrefix.Length).Replace("//", "/");
            }
            return path;
        }
    }
}
