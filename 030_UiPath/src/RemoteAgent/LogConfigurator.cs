namespace UiPath.RemoteAgent;

/// <summary>
/// The agent program's console logging, for the command handlers.
/// </summary>
internal static class LogConfigurator
{
    public static void ConfigureConsoleLogging(bool verbose) => RemoteDebugging.Agent.Program.ConfigureConsoleLogging(verbose);
}
