/*
 * Names a reference-typed property by its name, reference kind, owning entity kind and owning
 * entity type, and gives it value equality so instances can be compared and deduplicated. All four
 * parts are set only by the public constructor and cannot change afterwards.
 */
namespace UiPath.Solutions.Core.Abstractions;

public class ReferenceProperty : IEquatable<ReferenceProperty>
{
    public const string TableTypeName = "ReferenceProperties";

    public ReferenceProperty(string name, string referenceKind, string ownerEntityKind, string ownerEntityType)
    {
        this.Name = name;
        this.ReferenceKind = referenceKind;
        this.OwnerEntityKind = ownerEntityKind;
        this.OwnerEntityType = ownerEntityType;
    }

    private ReferenceProperty() { }

    public string Name { get; private set; }

    public string ReferenceKind { get; private set; }

    public string OwnerEntityKind { get; private set; }

    public string OwnerEntityType { get; private set; }

    /// <summary>
    /// All four parts are compared ordinally and ignore case, so ("Queue", "asset", ...) equals
    /// ("queue", "Asset", ...). A null argument is never equal.
    /// </summary>
    public bool Equals(ReferenceProperty? other)
    {
        if (other is null)
            return false;

        return string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase)
               && string.Equals(ReferenceKind, other.ReferenceKind, StringComparison.OrdinalIgnoreCase)
               && string.Equals(OwnerEntityKind, other.OwnerEntityKind, StringComparison.OrdinalIgnoreCase)
               && string.Equals(OwnerEntityType, other.OwnerEntityType, StringComparison.OrdinalIgnoreCase);
    }

    public override bool Equals(object? obj) => Equals(obj as ReferenceProperty);

    /// <summary>
    /// The hash uses the same case-insensitive comparer as Equals, so instances that are equal also
    /// hash alike. A null ReferenceKind or OwnerEntityType is hashed as an empty string.
    /// </summary>
    public override int GetHashCode() =>
        HashCode.Combine(
            StringComparer.OrdinalIgnoreCase.GetHashCode(this.Name),
            StringComparer.OrdinalIgnoreCase.GetHashCode(this.ReferenceKind ?? string.Empty),
            StringComparer.OrdinalIgnoreCase.GetHashCode(this.OwnerEntityKind),
            StringComparer.OrdinalIgnoreCase.GetHashCode(this.OwnerEntityType ?? string.Empty));
}
