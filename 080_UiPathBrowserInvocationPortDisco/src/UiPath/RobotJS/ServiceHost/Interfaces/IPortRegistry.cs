using UiPath.RobotJS.Shared;

namespace UiPath.RobotJS.ServiceHost.Interfaces
{
    /// <summary>
    /// The ports of the users' hosts; 0 means none was found.
    /// </summary>
    public interface IPortRegistry
    {
        int GetPort(string userName);
        int GetPortWithConsentCode(DomainConsent domainConsent);
    }
}
