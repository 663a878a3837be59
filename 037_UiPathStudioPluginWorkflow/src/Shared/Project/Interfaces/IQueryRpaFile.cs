namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;

/// <summary>
/// A project item that tells whether it belongs to the automation itself (test cases and mocks
/// do not).
/// </summary>
public interface IQueryRpaFile
{
    bool IsRpa { get; }
}

/// <summary>
/// A project item that tells whether it is the project's global exception handler.
/// </summary>
public interface IQueryExceptionHandler
{
    bool IsExceptionHandler { get; }
}
