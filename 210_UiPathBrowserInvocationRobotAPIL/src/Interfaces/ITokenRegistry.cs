/*
 * Contract for recording approved and rejected consent tokens and checking a consent code against
 * them for a domain.
 */
using UiPath.BrowserInvocation.Shared.Model;

namespace UiPath.BrowserInvocation.RobotAPI.Listener.Interfaces
{
    public interface ITokenRegistry
    {
        void AddConsentToken(ConsentToken token);
        void AddRejectedToken(ConsentToken token);
        bool IsApproved(string consentCode, string domain);
        bool IsRejected(string consentCode,string domain);
    }
}
