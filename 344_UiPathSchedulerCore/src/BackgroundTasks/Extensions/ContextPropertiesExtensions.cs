/*
 * Reads and writes typed values in a string-valued ContextProperties collection by property name.
 * The getters look the name up and then parse or deserialize the string, returning false and a
 * default value when the collection is null or the entry is missing. The setters store the output
 * of SerializationHelper.Serialize, so the collection must already exist.
 */
using UiPath.Scheduler.Core.Serialization;

namespace UiPath.Scheduler.Core.BackgroundTasks.Extensions;

public static class ContextPropertiesExtensions
{
    public static bool TryRemove(this ContextProperties properties, string name)
    {
        // A null collection yields false instead of throwing; otherwise the result is whatever
        // Remove reports.
        return properties != null && properties.Remove(name);
    }

    public static bool TryGetBool(this ContextProperties properties, string name, out bool value)
    {
        // The value is set first so that every false path leaves it as false, including a missing
        // name and unparsable text.
        value = false;
        // With a null collection the conditional call gives null, which is not true, so parsing is
        // skipped; for example the text "True" returns true and sets the value to true.
        return properties?.TryGetValue(name, out var str) == true
               && bool.TryParse(str, out value);
    }

    public static void SetBool(this ContextProperties properties, string name, bool value)
    {
        // Unlike the Try methods, this indexer assignment throws NullReferenceException on a null
        // collection.
        properties[name] = SerializationHelper.Serialize(value);
    }

    public static bool TryGetInt(this ContextProperties properties, string name, out int value)
    {
        value = 0;
        return properties?.TryGetValue(name, out var str) == true
               && int.TryParse(str, out value);
    }

    public static void SetInt(this ContextProperties properties, string name, int value)
    {
        properties[name] = SerializationHelper.Serialize(value);
    }

    public static bool TryGetLong(this ContextProperties properties, string name, out long value)
    {
        value = 0;
        return properties?.TryGetValue(name, out var str) == true
               && long.TryParse(str, out value);
    }

    public static void SetLong(this ContextProperties properties, string name, long value)
    {
        properties[name] = SerializationHelper.Serialize(value);
    }

    public static bool TryGetDateTime(this ContextProperties properties, string name, out DateTime value)
    {
        value = default;
        // Empty or whitespace-only entries count as absent; any other text is passed to the
        // deserializer and the method returns true.
        if (properties?.TryGetValue(name, out var str) == true && !string.IsNullOrWhiteSpace(str))
        {
            value = SerializationHelper.Deserialize<DateTime>(str);
            return true;
        }

        return false;
    }

    public static void SetDateTime(this ContextProperties properties, string name, DateTime value)
    {
        properties[name] = SerializationHelper.Serialize(value);
    }

    public static bool TryGetGuid(this ContextProperties properties, string name, out Guid value)
    {
        value = default;
        // This follows the same rules as TryGetDateTime: blank entries report false, and other
        // text is deserialized as a Guid.
        if (properties?.TryGetValue(name, out var str) == true && !string.IsNullOrWhiteSpace(str))
        {
            value = SerializationHelper.Deserialize<Guid>(str);
            return true;
        }

        return false;
    }

    public static void SetGuid(this ContextProperties properties, string name, Guid value)
    {
        properties[name] = SerializationHelper.Serialize(value);
    }
}
