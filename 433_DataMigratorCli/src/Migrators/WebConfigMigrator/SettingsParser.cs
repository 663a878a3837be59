using System.Xml.Linq;
using DataMigrator.Cli.Migrators.ConfigMigrator;
using Serilog;

namespace DataMigrator.Cli.Migrators.WebConfigMigrator;

/// <summary>
/// Collects the add/remove entries of a settings section into Data, in document order. Keys are
/// compared without regard to case, so the lower-case names of WebConfigConstants find them.
/// </summary>
public abstract class SettingsParser : BaseConfigParser
{
    private const string KeyName = "key";
    private const string ValueName = "value";

    public IDictionary<string, string> Data { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    protected SettingsParser(ILogger logger)
        : base(logger)
    {
    }

    protected override void ParseSection(XElement element)
    {
        foreach (var settingsNode in element.Elements())
        {
            if (!TryParseAction(settingsNode, out var action))
            {
                continue;
            }

            var key = settingsNode.Attribute(KeyName)?.Value;
            switch (action)
            {
                case ConfigurationAction.Add when key != null:
                    Data[key] = settingsNode.Attribute(ValueName)?.Value;
                    break;
                case ConfigurationAction.Remove when key != null:
                    Data.Remove(key);
                    break;
                case ConfigurationAction.Clear:
                    Data.Clear();
                    break;
                default:
                    Logger.Warning("Found invalid element {element} inside {section} section", settingsNode.ToString(), Section);
                    break;
            }
        }
    }
}
