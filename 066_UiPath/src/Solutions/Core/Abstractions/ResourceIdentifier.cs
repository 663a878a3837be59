/*
 * Identifies a resource by kind, optional type and version, and normalizes the text so identifiers
 * compare and hash without regard to case. An identifier whose three parts are all empty counts as
 * the Null identifier. The Null identifier is the value produced by the parameterless constructor
 * and by the static Null property.
 */
using System.Text.Json.Serialization;

namespace UiPath.Solutions.Core.Abstractions
{
    public readonly struct ResourceIdentifier : IEquatable<ResourceIdentifier>
    {
        public ResourceIdentifier() : this(string.Empty, null, string.Empty)
        {
        }

        public ResourceIdentifier(string kind, string type = null) : this(kind, type, string.Empty)
        {
        }

        /// <summary>
        /// Kind and version are lowercased and trimmed, and a null kind or version becomes empty. A
        /// null type stays null. For example (" Asset ", null, "V1 ") becomes Kind "asset", Type
        /// null, Version "v1".
        /// </summary>
        public ResourceIdentifier(string kind, string type, string version)
        {
            this.Kind = kind?.ToLowerInvariant()?.Trim() ?? string.Empty;
            if (type is not null)
                this.Type = type.ToLowerInvariant().Trim();
            this.Version = version?.ToLowerInvariant()?.Trim() ?? string.Empty;
        }

        /// <summary>
        /// The init accessors skip the constructor's normalization, so an object initializer can
        /// leave mixed case. The comparisons below therefore ignore case.
        /// </summary>
        public string Kind { get; init; } = string.Empty;
        public string Type { get; init; }
        public string Version { get; init; } = string.Empty;

        [JsonIgnore]
        public bool IsNull => string.IsNullOrEmpty(this.Kind) && string.IsNullOrEmpty(this.Type) && string.IsNullOrEmpty(this.Version);

        public static bool operator ==(ResourceIdentifier left, ResourceIdentifier right) => left.Equals(right);
        public static bool operator !=(ResourceIdentifier left, ResourceIdentifier right) => !(left == right);
        public override bool Equals(object obj) => obj is ResourceIdentifier id && this.Equals(id);

        /// <summary>
        /// A null Type and an empty Type are treated as equal.
        /// </summary>
        public bool Equals(ResourceIdentifier other) =>
            string.Equals(this.Kind, other.Kind, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(this.Type ?? string.Empty, other.Type ?? string.Empty, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(this.Version, other.Version, StringComparison.OrdinalIgnoreCase);

        public override string ToString() => $"Kind: {this.Kind}, Type:{this.Type}, Version: {this.Version}";

        /// <summary>
        /// The hash mirrors Equals by hashing a null Type as empty and ignoring case.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(
            StringComparer.OrdinalIgnoreCase.GetHashCode(this.Kind),
            StringComparer.OrdinalIgnoreCase.GetHashCode(this.Type ?? string.Empty),
            StringComparer.OrdinalIgnoreCase.GetHashCode(this.Version),
            this.IsNull);

        public static ResourceIdentifier Null { get; } = new(string.Empty, null, string.Empty);
    }
}
