namespace UiPath.CommandLine.Core.Arguments;

/// <summary>
/// A first-level verb (a command group or run); the parser offers these before a group's commands.
/// </summary>
public interface IGroupOptions
{
}
