namespace UiPath.CommandLine.Core;

/// <summary>
/// Marks a service of the command-line tool.
/// </summary>
public interface IServiceBase
{
}
