using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.AutomationGateway.Configuration
{
    /// <summary>
    /// Runs "automation start --url ADDRESS" from the studio's command line.
    /// </summary>
    public interface IAutomationStartCommandLineHandler : ICommandLineHandler
    {
    }
}
