using System;
using UiPath.Project;

namespace UiPath.Studio.Contracts.Packaging
{
    /// <summary>Orders package versions as written in a project (an exact pin "[1.2.3]" counts as its version).</summary>
    public static class VersionComparer
    {
        /// <summary>Below 0 when the first version is lower, 0 when they are the same, above 0 when it is higher.</summary>
        public static int Compare(string version1, string version2)
        {
            var parsed1 = Parse(version1);
            var parsed2 = Parse(version2);
            if (parsed1 != null && parsed2 != null)
            {
                return parsed1.CompareTo(parsed2);
            }

            return string.Compare(version1, version2, StringComparison.OrdinalIgnoreCase);
        }

        private static ProjectVersion Parse(string version) =>
            ProjectVersion.TryParse(version?.Trim().Trim('[', ']', '(', ')'), out var parsed) ? parsed : null;
    }
}
