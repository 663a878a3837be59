namespace UiPath.RobotJS.Shared.Interfaces;

/// <summary>
/// What the user decided for a site's consent code.
/// </summary>
public interface IDomainConsentCheck
{
    bool IsAccepted(string domain, string consentCode);
    bool IsRejected(string domain, string consentCode);
}
