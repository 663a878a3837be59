namespace UiPath.Models;

/// <summary>
/// The request to start a process in a session; <see cref="StartProcessParametersExtensions"/>
/// turns it into the launch parameters.
/// </summary>
public class StartProcessInSessionMessage : Message
{
    public string FilePath { get; set; }
    public string Arguments { get; set; }
    public TargetSession TargetSession { get; set; }
}
