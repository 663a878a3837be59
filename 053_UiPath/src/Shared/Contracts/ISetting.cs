/*
 * Describes one project setting: its key, display label and default value.
 */
namespace UiPath.Shared.Contracts
{
    internal interface ISetting
    {
        string Key { get; }

        string Label { get; }

        object DefaultValue { get; }
    }
}
