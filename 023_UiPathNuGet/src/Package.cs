using System;

namespace UiPath.NuGet
{
    /// <summary>
    /// A package asked for by id and version (a version or a version range, as the caller wrote it).
    /// Two packages are equal when their ids match, case-insensitively, and their versions are the same text.
    /// </summary>
    public class Package : IEquatable<Package>
    {
        public Package(string id, string version)
        {
            Id = id;
            Version = version;
        }

        public string Id { get; }

        public string Version { get; }

        public bool Equals(Package other) =>
            other is not null &&
            string.Equals(Id, other.Id, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(Version, other.Version, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => Equals(obj as Package);

        public override int GetHashCode() =>
            StringComparer.OrdinalIgnoreCase.GetHashCode(Id ?? string.Empty) ^
            StringComparer.OrdinalIgnoreCase.GetHashCode(Version ?? string.Empty);

        public override string ToString() => $"{Id} {Version}";
    }
}
