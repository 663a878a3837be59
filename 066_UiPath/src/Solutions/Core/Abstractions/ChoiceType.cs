using System.Text.Json.Serialization;

namespace UiPath.Solutions.Core.Abstractions;

/// <summary>
/// The ChoiceType of a Resource.
/// It adds semantic to property type = choices so that the UX can render it properly
/// For example, choices could be BooleanType which means that the property can have 2 values but the property type is still 'choices'
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ChoiceType
{
    /// <summary>
    /// This is the only choice subtype. A choices property marked as BooleanType is limited to two
    /// values.
    /// </summary>
    BooleanType
}
