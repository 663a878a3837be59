namespace UiPath.WorkflowProcessor.Common.Logging
{
    /// <summary>
    /// Options of a logging scope; the defaults serve the command-line tools' scopes.
    /// </summary>
    public class LoggingScopeOptions
    {
    }
}
