namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Language operations.
    /// </summary>
    public partial interface ILanguage
    {
    }
}
