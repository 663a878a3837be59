/*
 * Holds the string identifiers of five command palette commands as constants, so every caller
 * shares one value per command.
 */
namespace UiPath.Studio.Plugin.Workflow.CommandPalette;

internal static class KnownCommandPaletteCommands
{
    public const string AddActivityCommandId = "AddActivity";
    public const string JumpToActivityCommandId = "JumpToActivity";
    public const string UniversalSearchCommandId = "UniversalSearch";
    public const string NaivgateBackwardCommandId = "NavigateBackward";
    public const string NaivgateForwardCommandId = "NavigateForward";
}
