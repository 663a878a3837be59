using System;
using System.Text.RegularExpressions;

namespace UiPath.Project
{
    public enum ProjectVersionMode
    {
        /// <summary>Major.Minor.Patch: the patch is the field that moves.</summary>
        Semver,
        /// <summary>The minor field moves and the patch starts again at zero.</summary>
        Minor,
        /// <summary>The version is chosen by the studio on each publish; the user doesn't set it.</summary>
        Automatic,
    }

    public enum ProjectVersionUpdateType
    {
        Auto,
        Increment,
        Decrement,
    }

    /// <summary>
    /// A project's version: Major.Minor.Patch with an optional fourth field and an optional
    /// prerelease label. Two versions with the same fields are equal.
    /// </summary>
    public sealed record ProjectVersion(int Major, int Minor, int Patch, int? Revision = null, string Prerelease = null) : IComparable<ProjectVersion>
    {
        private const string PrereleaseLabel = "alpha";
        private static readonly Regex Pattern = new(@"^(\d+)\.(\d+)(?:\.(\d+))?(?:\.(\d+))?(?:-([0-9A-Za-z.-]+))?$");

        public bool IsPrerelease => !string.IsNullOrEmpty(Prerelease);

        public static bool TryParse(string text, out ProjectVersion version)
        {
            version = null;
            var match = text is null ? null : Pattern.Match(text.Trim());
            if (match is null || !match.Success)
            {
                return false;
            }

            version = new ProjectVersion(
                int.Parse(match.Groups[1].Value),
                int.Parse(match.Groups[2].Value),
                match.Groups[3].Success ? int.Parse(match.Groups[3].Value) : 0,
                match.Groups[4].Success ? int.Parse(match.Groups[4].Value) : null,
                match.Groups[5].Success ? match.Groups[5].Value : null);
            return true;
        }

        /// <summary>
        /// The version after the given one: the chosen field moves up by one (down by one for
        /// Decrement, never below zero) and the fields after it start again at zero. A missing
        /// version counts as 1.0.0.
        /// </summary>
        public static ProjectVersion NextVersion(ProjectVersion current, ProjectVersionMode mode = ProjectVersionMode.Semver, ProjectVersionUpdateType updateType = ProjectVersionUpdateType.Auto)
        {
            current ??= new ProjectVersion(1, 0, 0);
            var step = updateType == ProjectVersionUpdateType.Decrement ? -1 : 1;
            return mode == ProjectVersionMode.Minor
                ? new ProjectVersion(current.Major, Math.Max(0, current.Minor + step), 0)
                : new ProjectVersion(current.Major, current.Minor, Math.Max(0, current.Patch + step));
        }

        public static ProjectVersion SetIsPrerelease(ProjectVersion version, bool isPrerelease)
            => version with { Prerelease = isPrerelease ? PrereleaseLabel : null };

        /// <summary>
        /// As above, but a version that already has a label keeps it, and one without takes the
        /// label of the earlier version when that one had a label, so switching the flag off and
        /// on again restores it.
        /// </summary>
        public static ProjectVersion SetIsPrerelease(ProjectVersion version, bool isPrerelease, ProjectVersion earlierVersion)
        {
            if (isPrerelease && version.IsPrerelease)
            {
                return version;
            }

            return isPrerelease && earlierVersion?.IsPrerelease == true
                ? version with { Prerelease = earlierVersion.Prerelease }
                : SetIsPrerelease(version, isPrerelease);
        }

        public override string ToString()
            => $"{Major}.{Minor}.{Patch}{(Revision.HasValue ? "." + Revision : string.Empty)}{(IsPrerelease ? "-" + Prerelease : string.Empty)}";
        /// <summary>
        /// Field by field (a missing revision counts as 0); with the same fields, a prerelease comes before the release,
        /// and prereleases are ordered by their labels.
        /// </summary>
        public int CompareTo(ProjectVersion other)
        {
            if (other is null)
            {
                return 1;
            }

            var result = Major.CompareTo(other.Major);
            if (result == 0) result = Minor.CompareTo(other.Minor);
            if (result == 0) result = Patch.CompareTo(other.Patch);
            if (result == 0) result = (Revision ?? 0).CompareTo(other.Revision ?? 0);
            if (result == 0 && IsPrerelease != other.IsPrerelease) result = IsPrerelease ? -1 : 1;
            if (result == 0) result = string.CompareOrdinal(Prerelease ?? string.Empty, other.Prerelease ?? string.Empty);
            return result;
        }

        public static bool operator <(ProjectVersion left, ProjectVersion right) => Compare(left, right) < 0;

        public static bool operator >(ProjectVersion left, ProjectVersion right) => Compare(left, right) > 0;

        public static bool operator <=(ProjectVersion left, ProjectVersion right) => Compare(left, right) <= 0;

        public static bool operator >=(ProjectVersion left, ProjectVersion right) => Compare(left, right) >= 0;

        private static int Compare(ProjectVersion left, ProjectVersion right) => left is null ? (right is null ? 0 : -1) : left.CompareTo(right);
    }
}
