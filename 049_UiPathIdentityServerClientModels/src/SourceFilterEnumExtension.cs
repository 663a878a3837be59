/*
 * Serializes the six source filter members as camelCase strings and parses them back. The nullable
 * overload forwards to the non-nullable switch. Both switches list the same pairs, so adding a
 * member means editing both to keep round trips intact.
 */
namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Extension methods for SourceFilter.
    /// </summary>
    internal static partial class SourceFilterEnumExtension
    {
        internal static string? ToSerializedValue(this SourceFilter? value)
        {
            return value.HasValue ? value.Value.ToSerializedValue() : null;
        }
        
        /// <summary>
        /// Each name keeps its inner capital, so DirectoryGroups becomes "directoryGroups", not
        /// "directorygroups".
        /// </summary>
        internal static string ToSerializedValue(this SourceFilter value)
        {
            return value switch
            {
                SourceFilter.LocalUsers => "localUsers",
                SourceFilter.DirectoryUsers => "directoryUsers",
                SourceFilter.LocalGroups => "localGroups",
                SourceFilter.DirectoryGroups => "directoryGroups",
                SourceFilter.RobotAccounts => "robotAccounts",
                SourceFilter.Applications => "applications",
                _ => null
            };
        }

        /// <summary>
        /// Case matters here: "LocalUsers" or "localusers" returns null, and only the exact
        /// camelCase spelling succeeds.
        /// </summary>
        internal static SourceFilter? ParseSourceFilter(this string value)
        {
            return value switch
            {
                "localUsers" => SourceFilter.LocalUsers,
                "directoryUsers" => SourceFilter.DirectoryUsers,
                "localGroups" => SourceFilter.LocalGroups,
                "directoryGroups" => SourceFilter.DirectoryGroups,
                "robotAccounts" => SourceFilter.RobotAccounts,
                "applications" => SourceFilter.Applications,
                _ => null
            };
        }
    }
}
