namespace UiPath.Studio.Contracts.Desktop.Solutions;

/// <summary>A solution open in the studio: the folder it is kept in.</summary>
public sealed class SolutionModel
{
    public string Path { get; set; }
}
