namespace UiPath.Studio.Solutions.Models;

/// <summary>The body of a request that adds a project to a solution.</summary>
public class NewProjectRequest
{
    public string Name { get; set; } = string.Empty;
}

/// <summary>The answer to <see cref="NewProjectRequest"/>: the new project's key.</summary>
public class NewProjectResponse
{
    public string Key { get; set; } = string.Empty;
}

/// <summary>The answer to <see cref="NewSolutionDtoRequest"/>: the new solution's key.</summary>
public class NewSolutionDtoResponse
{
    public string Key { get; set; } = string.Empty;
}
