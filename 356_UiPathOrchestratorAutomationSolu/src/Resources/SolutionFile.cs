namespace UiPath.Orchestrator.AutomationSolutions.Core.Resources;

/// <summary>
/// A file exported with a solution: its name in the archive and its content.
/// </summary>
public class SolutionFile
{
    public string Name { get; set; }

    public byte[] Content { get; set; }
}
