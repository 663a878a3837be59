namespace UiPath.Studio.Solutions.Models;

/// <summary>A project of a solution as the solutions API lists it.</summary>
public class SolutionProjectDto
{
    public string? Key { get; set; }
}

/// <summary>A resource of a solution as the solutions API lists it; Kind names its type.</summary>
public class SolutionResourceDto
{
    public string? Key { get; set; }

    public string Name { get; set; } = string.Empty;

    public string? Kind { get; set; }
}
