using System.Activities.DesignViewModels;
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.ViewModels.Services.EntitiesBundleFactory.CandidateTree;

[ExcludeFromCodeCoverage]
internal abstract class NamedCandidateNode : CandidateNode
{
    /// <summary>
    /// Name/title of the node.
    /// </summary>
    public virtual string Name { get; init; }

    /// <summary>
    /// A value of <see cref="Name"/> corrected to be valid C# identifier.
    /// </summary>
    public virtual string? ValidIdentifier { get; set; }
}

/// <summary>
/// A representation of a tree (type/object structure) that can be converted into an object graph.
/// </summary>
[ExcludeFromCodeCoverage]
internal abstract class CandidateNode
{
    private readonly Lazy<int> _hashCode;

    protected CandidateNode()
    {
        // The hash is computed once on first use, because it walks the whole subtree; nodes must
        // not change after that.
        _hashCode = new Lazy<int>(GetSchemaHashCode);
    }
    
    private protected abstract int GetSchemaHashCode();

    public override int GetHashCode() => _hashCode.Value;
}

#region SubTypes

/// <summary>
/// A representation of an object with properties.
/// </summary>
internal class CandidateObject : NamedCandidateNode
{
    public CandidateProperty[] Properties { get; init; }

    /// <summary>
    /// Property hashes are folded in order, so the same properties in another order hash
    /// differently; the converter sorts them by name.
    /// </summary>
    private protected override int GetSchemaHashCode()
    {
        var hash = new HashCode();
        hash.Add(nameof(CandidateObject));
        hash.Add(Name);
        foreach (var property in Properties)
        {
            hash.Add(property.GetHashCode());
        }
        return hash.ToHashCode();
    }

    /// <summary>
    /// ValidIdentifier must be assigned before conversion; otherwise this throws.
    /// </summary>
    public EntityType ToEntityType() => new()
            {
                Name = ValidIdentifier ?? throw new InvalidOperationException(),
                Properties = Properties.Select(p => p.ToEntityProperty()).ToArray()
            };
}

/// <summary>
/// A representation of a property of <see cref="CandidateObject"/>.
/// </summary>
internal class CandidateProperty : NamedCandidateNode
{
    /// <summary>
    /// A candidate node with value(s) of the property.
    /// </summary>
    public required CandidateNode Value { get; init; }

    /// <summary>
    /// <c>true</c>, if the property represents a collection of values.
    /// </summary>
    public bool IsCollection { get; init; }
    
    /// <summary>
    /// <c>true</c>, if the property is required to exist in a serialized object representation.
    /// </summary>
    public bool IsRequired { get; init; }

    private protected override int GetSchemaHashCode()
    {
        var hash = new HashCode();
        hash.Add(nameof(CandidateProperty));
        hash.Add(Name);
        hash.Add(IsCollection);
        // The value's hash is included so two properties with the same name but different shapes
        // differ.
        hash.Add(Value.GetHashCode());
        hash.Add(IsRequired);
        return hash.ToHashCode();
    }

    public EntityProperty ToEntityProperty() => new()
            {
                Name = ValidIdentifier ?? throw new InvalidOperationException(),
                Type = Value switch
                {
                    CandidateValue { Type: { } t } => !IsRequired && t.IsValueType
                        ? typeof(Nullable<>).MakeGenericType(t)
                        : t,
                    CandidateObject o => o.ValidIdentifier,
                    _ => throw new InvalidOperationException("Unsupported property type type: " + Value.GetType().Name)
                },
                IsCollection = IsCollection,
                Attributes = Helpers.EntityHelpers.AddPropertyAttributes(Name, IsRequired)
            };
}

/// <summary>
/// An atomic property value.
/// </summary>
internal class CandidateValue : CandidateNode
{
    public Type? Type { get; init; }

    private protected override int GetSchemaHashCode()
    {
        var hash = new HashCode();
        hash.Add(nameof(CandidateValue));
        hash.Add(Type);
        return hash.ToHashCode();
    }
}

#endregion
