using System;
using System.Linq;

namespace UiPath.Common
{
    /// <summary>
    /// A display version in the form Major.Minor.Patch[-prerelease][+metadata]: the release
    /// version and the pre-release label that the installers compare.
    /// </summary>
    public class SemanticVersion
    {
        public enum UpgradeCheckStatus
        {
            SameVersion,
            IsLower,
            IsHigher,
            DowngradeRequired
        }

        /// <summary>
        /// Throws ArgumentException for a null, empty or malformed version.
        /// </summary>
        public SemanticVersion(string version)
        {
            if (string.IsNullOrWhiteSpace(version))
            {
                throw new ArgumentException("A version is required.", nameof(version));
            }

            var text = version.Trim();
            var plus = text.IndexOf('+');
            if (plus >= 0)
            {
                Metadata = text.Substring(plus + 1);
                text = text.Substring(0, plus);
            }

            var dash = text.IndexOf('-');
            if (dash >= 0)
            {
                PreRelease = text.Substring(dash + 1);
                text = text.Substring(0, dash);
            }

            var parts = text.Split('.');
            if (parts.Length < 2 || parts.Length > 3 || !Version.TryParse(parts.Length == 2 ? text + ".0" : text, out var release))
            {
                throw new ArgumentException($"'{version}' is not a valid version.", nameof(version));
            }

            ReleaseVersion = release;
        }

        /// <summary>
        /// Major.Minor.Patch.
        /// </summary>
        public Version ReleaseVersion { get; }

        public string PreRelease { get; } = string.Empty;

        public string Metadata { get; } = string.Empty;

        public bool IsPreRelease => PreRelease.Length > 0;

        /// <summary>
        /// Compares this (installed) version with the one offered: a higher release is IsHigher,
        /// a lower one IsLower; within the same release a later pre-release label (or the stable
        /// release against a pre-release) on this side needs a downgrade.
        /// </summary>
        public UpgradeCheckStatus IsUpgradableTo(SemanticVersion other)
        {
            var release = ReleaseVersion.CompareTo(other.ReleaseVersion);
            if (release != 0)
            {
                return release > 0 ? UpgradeCheckStatus.IsHigher : UpgradeCheckStatus.IsLower;
            }

            var label = ComparePreRelease(PreRelease, other.PreRelease);
            if (label == 0)
            {
                return UpgradeCheckStatus.SameVersion;
            }

            return label > 0 ? UpgradeCheckStatus.DowngradeRequired : UpgradeCheckStatus.IsLower;
        }

        /// <summary>
        /// No label ranks above any label; labels compare by dot-separated identifiers, numbers
        /// numerically and below text.
        /// </summary>
        private static int ComparePreRelease(string left, string right)
        {
            if (left.Length == 0 || right.Length == 0)
            {
                return left.Length == right.Length ? 0 : (left.Length == 0 ? 1 : -1);
            }

            var leftParts = left.Split('.');
            var rightParts = right.Split('.');
            foreach (var (l, r) in leftParts.Zip(rightParts, (l, r) => (l, r)))
            {
                var leftIsNumber = long.TryParse(l, out var leftNumber);
                var rightIsNumber = long.TryParse(r, out var rightNumber);
                var result = leftIsNumber && rightIsNumber
                    ? leftNumber.CompareTo(rightNumber)
                    : leftIsNumber != rightIsNumber
                        ? (leftIsNumber ? -1 : 1)
                        : string.CompareOrdinal(l, r);
                if (result != 0)
                {
                    return Math.Sign(result);
                }
            }

            return leftParts.Length.CompareTo(rightParts.Length);
        }

        public override string ToString()
            => ReleaseVersion.ToString(3) + (IsPreRelease ? "-" + PreRelease : string.Empty) + (Metadata.Length > 0 ? "+" + Metadata : string.Empty);
    }
}
