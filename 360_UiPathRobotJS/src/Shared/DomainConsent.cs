namespace UiPath.RobotJS.Shared;

/// <summary>
/// A site and the consent code that it showed the user.
/// </summary>
public class DomainConsent
{
    public DomainConsent(string domain, string consentCode)
    {
        Domain = domain;
        ConsentCode = consentCode;
    }

    public string Domain { get; }
    public string ConsentCode { get; }
}
