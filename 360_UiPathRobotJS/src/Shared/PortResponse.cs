namespace UiPath.RobotJS.Shared;

/// <summary>
/// The listener's port with the names of the features that the server offers.
/// </summary>
public class PortResponse : UiPath.BrowserInvocation.Shared.Model.PortResponse
{
    public PortResponse(int portNumber, string[] serverFeatures) : base(portNumber)
    {
        ServerFeatures = serverFeatures;
    }

    public string[] ServerFeatures { get; }
}
