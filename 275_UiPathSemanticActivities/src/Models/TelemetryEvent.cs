using System.Globalization;

namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// A named telemetry event and its properties, each kept as invariant-culture text.
/// </summary>
internal class TelemetryEvent
{
    /// <summary>The prefix of the clipboard AI program's event names.</summary>
    public const string CAIEventPrefix = "CAI.";

    public TelemetryEvent(string name)
    {
        Name = name;
    }

    public string Name { get; }

    public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

    public static TelemetryEvent CreateCAIEvent(string name) => new TelemetryEvent(CAIEventPrefix + name);

    /// <summary>Sets a property; a later value under the same name replaces the earlier one.</summary>
    public void Add(string name, object? value)
        => Properties[name] = value is IFormattable formattable
            ? formattable.ToString(null, CultureInfo.InvariantCulture)
            : value?.ToString();
}
