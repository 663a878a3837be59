using System.Collections;

namespace UiPath.Studio.Terminal;

/// <summary>
/// Pure policy for the environment an agent session is launched with. The
/// backend's processes start from the inherited environment, so anything that
/// must hold for a fresh session but leaks from where the application was started
/// has to be corrected here.
/// </summary>
internal static class AgentSessionEnvironment
{
    /// <summary>
    /// Set for a fresh session as foreground;background, the hint BackgroundHint builds.
    /// </summary>
    public const string BackgroundHintVariable = "COLORFGBG";

    /// <summary>
    /// Markers that let an agent CLI refuse to launch as a nested session of one already running.
    /// An application launched from a CLI-hosting parent inherits some of these.
    /// </summary>
    private static readonly string[] NestingMarkers =
    [
        "CLAUDECODE",
        "CLAUDE_CODE_CHILD_SESSION",
        "CLAUDE_CODE_ENTRYPOINT",
        "CLAUDE_CODE_SSE_PORT",
        "AI_AGENT",
        "CODEX_SANDBOX",
        "CODEX_SANDBOX_NETWORK_DISABLED"
    ];

    /// <summary>
    /// Terminal apps that compute an adaptive palette from an OSC 10/11
    /// background query answer that query only once. A session opened while
    /// the app is loading may ask before anything can answer, and stays on
    /// the wrong palette until it is closed — so the first answer is supplied
    /// by the environment instead.
    /// </summary>
    public static string BackgroundHint(bool isDarkTheme) => isDarkTheme ? "15;0" : "0;15";

    /// <summary>Removes every marker a parent session might have left, so the child boots fresh.</summary>
    public static void StripNestingMarkers(IDictionary<string, string> environment)
    {
        // Removing a key that is absent is a no-op, so this can run on any environment.
        foreach (var marker in NestingMarkers)
        {
            environment.Remove(marker);
        }
    }

    /// <summary>
    /// Existing keys are overwritten with the process values. A non-string value becomes an empty
    /// string.
    /// </summary>
    public static void CopyCurrentEnvironment(IDictionary<string, string> environment)
    {
        foreach (DictionaryEntry variable in Environment.GetEnvironmentVariables())
        {
            environment[(string)variable.Key] = variable.Value as string ?? string.Empty;
        }
    }

    /// <summary>
    /// Overrides are applied in order. A null value deletes the variable, so callers can remove an
    /// inherited key as well as set one.
    /// </summary>
    public static void ApplyOverrides(
        IDictionary<string, string> environment,
        IReadOnlyDictionary<string, string>? overrides)
    {
        if (overrides is null)
        {
            return;
        }

        foreach (var variable in overrides)
        {
            if (variable.Value is null)
            {
                environment.Remove(variable.Key);
            }
            else
            {
                environment[variable.Key] = variable.Value;
            }
        }
    }
}
