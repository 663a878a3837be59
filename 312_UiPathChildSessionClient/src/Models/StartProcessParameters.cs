namespace UiPath.Models
{
    /// <summary>
    /// The session a process starts in (the names that part 106's callers use).
    /// </summary>
    public enum TargetSession
    {
        Console,
        Background,
        UserChildSession,
    }

    /// <summary>
    /// What to start and in which session.
    /// </summary>
    public record StartProcessParameters(string FileName, string Arguments, TargetSession TargetSession);
}
