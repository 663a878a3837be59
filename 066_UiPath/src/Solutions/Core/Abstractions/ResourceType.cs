/*
 * Value types a resource property can hold, written to JSON by name such as "StringType" rather
 * than by number.
 */
using System.Text.Json.Serialization;

namespace UiPath.Solutions.Core.Abstractions;

/// <summary>
///     Types of resource values
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ResourceType
{
    StringType,
    IntType,
    LongType,
    FloatType,
    DoubleType,
    BooleanType,
    ObjectType,
    EnumType,
    ArrayType,
    DateTimeType,
    ReferenceType,
    SecretType,
    TagsType,
    MultiselectType,
    InfoType,
    FileReferenceType,
    /// <summary>
    /// ChoiceType adds meaning to this type, such as BooleanType for two-valued choices.
    /// </summary>
    ChoicesType,
}
