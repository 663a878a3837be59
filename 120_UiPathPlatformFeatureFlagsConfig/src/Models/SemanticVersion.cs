using Semver;

namespace UiPath.Platform.FeatureFlags.ConfigMap.Models
{
    /// <summary>
    /// A semantic version (2.0.0) as the semVer operators compare them: by precedence, so build
    /// metadata is ignored and a pre-release sorts before its release. Parsing and ordering are
    /// handed on to the Semver package.
    /// </summary>
    public sealed class SemanticVersion : IComparable<SemanticVersion>
    {
        private readonly SemVersion _version;

        private SemanticVersion(SemVersion version)
        {
            _version = version;
        }

        public static bool TryParse(string? value, out SemanticVersion? version)
        {
            if (value != null && SemVersion.TryParse(value, SemVersionStyles.Strict, out var parsed))
            {
                version = new SemanticVersion(parsed);
                return true;
            }

            version = null;
            return false;
        }

        public int CompareTo(SemanticVersion? other)
        {
            return other == null ? 1 : _version.ComparePrecedenceTo(other._version);
        }
    }
}
