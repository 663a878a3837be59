namespace UiPath.IdentityServer.Common.Extensions
{
    /// <summary>
    /// Extension methods for <see cref="bool"/> type.
    /// </summary>
    public static class BoolExtensions
    {
        /// <summary>
        /// Returns the lower case string of the current boolean value.
        /// </summary>
        public static string ToLowerString(this bool value)
        {
            // Boolean.ToString gives "True" or "False"; lowering it yields the "true"/"false" form
            // used in JSON and query strings.
            return value.ToString().ToLower(); // Beware of .NETCore caching for booleans.
        }
    }
}
