/*
 * Records consent decisions and looks them up by domain and consent code.
 */
namespace UiPath.RobotJS.Shared.Interfaces;

public interface ITokenRegistry
{
    void AddAcceptedToken(ConsentToken token);
    void AddRejectedToken(ConsentToken token);

    bool IsAccepted(string domain, string consentCode);
    bool IsRejected(string domain, string consentCode);
}
