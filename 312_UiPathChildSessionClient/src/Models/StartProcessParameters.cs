namespace UiPath.Models
{
    /// <summary>
    /// What to start and in which session.
    /// </summary>
    public record StartProcessParameters(string FileName, string Arguments, TargetSession TargetSession);
}
