using System;

namespace UiPath.Orchestrator.Packages
{
    /// <summary>
    /// A package version: its id and version, written "id:version"; ids and versions compare
    /// ignoring case.
    /// </summary>
    public sealed class PackageKey : IEquatable<PackageKey>
    {
        public PackageKey(string id, string version)
        {
            Id = id;
            Version = version;
        }

        public string Id { get; }

        public string Version { get; }

        /// <summary>
        /// Reads "id:version"; a key without both parts is refused.
        /// </summary>
        public static PackageKey Parse(string key)
        {
            var separator = key?.LastIndexOf(':') ?? -1;
            if (separator <= 0 || separator == key.Length - 1)
            {
                throw new FormatException($"'{key}' is not a package key (id:version).");
            }

            return new PackageKey(key.Substring(0, separator), key.Substring(separator + 1));
        }

        public bool Equals(PackageKey other) =>
            other is not null &&
            string.Equals(Id, other.Id, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(Version, other.Version, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => Equals(obj as PackageKey);

        public override int GetHashCode() => HashCode.Combine(
            Id?.ToUpperInvariant(), Version?.ToUpperInvariant());

        public static bool operator ==(PackageKey left, PackageKey right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(PackageKey left, PackageKey right) => !(left == right);

        public override string ToString() => $"{Id}:{Version}";
    }
}
