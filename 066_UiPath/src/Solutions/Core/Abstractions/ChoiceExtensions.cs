/*
 * Converts a choice's stored value to a typed value, and handles only the boolean choice type.
 * Every other choice type gives null.
 */
using System.Text.Json;

namespace UiPath.Solutions.Core.Abstractions;

public static class ChoiceExtensions
{
    public static object CastValueToChoiceType(this Choice choice, ChoiceType choiceType)
    {
        // A JsonElement value must be a JSON true or false, because GetBoolean throws on any other
        // kind. A value of any type other than JsonElement or bool gives null.
        if (choiceType is ChoiceType.BooleanType)
        {
            switch (choice.Value)
            {
                case JsonElement jsonElement:
                    return jsonElement.GetBoolean();
                case bool:
                    return (bool)choice.Value;
                default:
                    return null;
            }
        }

        return null;
    }
}
