/*
 * Contract for the per-user port and consent-token store that the request handlers share: register
 * and look up ports, and record or query associated and rejected tokens.
 */
using UiPath.BrowserInvocation.Shared.Model;

namespace UiPath.BrowserInvocation.PortDiscoveryService.Interfaces
{
    public interface IPortRegistry
    {
        void RegisterPort(string username, int portNumber);
        int GetPort(string username);
        void AssociateToken(string username, ConsentToken token);
        int GetPortWithConsentCode(string consentCode, string domain);
        void RejectToken(string username, ConsentToken rejectedToken);
        bool IsRejectedToken(string rejectedToken, string domain);
    }
}
