namespace UiPath.Studio.App.Credentials
{
    /// <summary>
    /// The store of the credentials that the source control dialogs remember. The shared registry
    /// registers it for the providers; no code here calls a member of it yet.
    /// </summary>
    public interface ICredentialsManagerService
    {
    }

    public class CredentialsManagerService : ICredentialsManagerService
    {
    }
}
