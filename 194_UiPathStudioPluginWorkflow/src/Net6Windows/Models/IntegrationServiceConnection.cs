/*
 * Represents one entry of a connection picker: either a real connection taken from a Connection
 * contract or one of three shared entries with empty name and id that stand for list actions. The
 * display text marks the default connection by formatting its name into a localized label.
 * ToString returns that text, so a list can show the object directly.
 */
using UiPath.ConnectionClient.Contracts;
using UiPath.Studio.Plugin.Workflow.Presentation;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Models;

public sealed class IntegrationServiceConnection
{
    /// <summary>
    /// The list entries that are no connection (a separator, "add" and "manage" items); they are told
    /// apart by reference.
    /// </summary>
    public static readonly IntegrationServiceConnection SeparatorConnection = new(string.Empty, string.Empty, false, ConnectionUiType.Separator);

    public static readonly IntegrationServiceConnection AddConnection = new(string.Empty, string.Empty, false, ConnectionUiType.AddConnection);

    public static readonly IntegrationServiceConnection ManageConnections = new(string.Empty, string.Empty, false, ConnectionUiType.ManageConnections);

    public IntegrationServiceConnection(
        string name,
        string id,
        bool isDefault,
        ConnectionUiType connectionUiType = ConnectionUiType.Regular)
    {
        Name = name;
        Id = id;
        IsDefault = isDefault;
        ConnectionUiType = connectionUiType;
    }

    /// <summary>
    /// Entries built from a Connection are always Regular, whatever their name or id.
    /// </summary>
    public IntegrationServiceConnection(Connection connection)
    {
        Name = connection.Name;
        Id = connection.Id;
        IsDefault = connection.IsDefault;
        ConnectionUiType = ConnectionUiType.Regular;
    }

    public string Name { get; set; }

    public string Id { get; set; }

    public bool IsDefault { get; set; }

    public ConnectionUiType ConnectionUiType { get; set; }

    /// <summary>
    /// A non-default connection shows its bare Name; for the default one, Name is passed as the
    /// argument of the localized format string.
    /// </summary>
    public string DisplayName => !IsDefault ? Name : string.Format(LocalizationResources.strings.ConnectionWidget_DefaultConnection_Label, Name);

    public override string ToString() => DisplayName;
}
