/*
 * Declares four marker attributes for classes and properties, each allowed once per target and
 * inherited by derived classes; three of them store one value (a type, a forced value or a hint
 * text) in a read-only property, and the fourth stores nothing.
 */
namespace UiPath.Shared.Attributes;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public class AutopilotCustomInitAttribute : Attribute
{
    public AutopilotCustomInitAttribute()
    {
    }

    public AutopilotCustomInitAttribute(Type deserializationType)
    {
        DeserializationType = deserializationType;
    }

    /// <summary>
    /// Null when the parameterless constructor was used.
    /// </summary>
    public Type DeserializationType { get; }
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public class AutopilotForceValueAttribute : Attribute
{
    /// <summary>
    /// Private, so the attribute can only be applied with an explicit value.
    /// </summary>
    private AutopilotForceValueAttribute()
    {
    }

    public AutopilotForceValueAttribute(object value)
    {
        Value = value;
    }

    public object Value { get; }
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public class AutopilotHintAttribute : Attribute
{
    public AutopilotHintAttribute(string hint) => Hint = hint;

    public string Hint { get; }
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public class AutopilotIgnoredAttribute : Attribute
{
    public AutopilotIgnoredAttribute()
    {
    }
}
