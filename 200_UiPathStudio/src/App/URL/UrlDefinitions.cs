namespace UiPath.Studio.App.URL
{
    /// <summary>
    /// Documentation pages, as formats that the url service fills with its documentation site.
    /// </summary>
    public static class UrlDefinitions
    {
        public const string GovernanceHelpUrlFormat = "{0}/studio/docs/governance";

        public const string FirstRunSignInHelpUrlFormat = "{0}/studio/docs/signing-in";

        public const string ModernBehaviorUrl = "{0}/studio/docs/modern-behavior";

        public const string ObjectBrowserHelpUrlFormat = "{0}/studio/docs/object-repository";
    }
}
