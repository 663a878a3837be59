namespace UiPath.Semantic.Activities.Collection;

/// <summary>
/// Pairs a value with the type it was stored as, so the serializer and CopyTo can recreate the
/// generic Set call even when the value is null.
/// </summary>
internal readonly struct TypedBagEntry
{
    /// <summary>
    /// Gets the bag entry type.
    /// </summary>
    public Type ValueType { get; init; }

    /// <inheritdoc cref="ITypedBagContainer.Set{T}" path="/param[@name='value']"/>
    public object Value { get; init; }

    /// <summary>
    /// ValueType is the declared type, which may differ from the runtime type of value, for example
    /// object.
    /// </summary>
    public static TypedBagEntry Create(Type valueType, object value)
    {
        return new TypedBagEntry
        {
            Value = value,
            ValueType = valueType
        };
    }

    /// <summary>
    /// Gets the value.
    /// </summary>
    /// <returns>The value.</returns>
    public object GetValue() => Value;
}
