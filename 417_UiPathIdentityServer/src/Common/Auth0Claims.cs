namespace UiPath.IdentityServer.Common
{
    /// <summary>
    /// Defines the constants for the Auth0 external claims.
    /// </summary>
    public static class Auth0Claims
    {
        public const string Picture = "picture";

        public const string EmailVerified = "email_verified";

        /// <summary>
        /// Custom metadata is carried under a namespaced URI claim, as Auth0 expects for custom
        /// claims, rather than a bare name.
        /// </summary>
        public const string MetaData = "https://cloudrpa/userinfo";

        /// <summary>
        /// All the Auth0 supported user info meta data.
        /// </summary>
        public static class MetaDataFields
        {
            /// <summary>
            /// The field names below are keys inside that metadata claim, not claims themselves.
            /// </summary>
            public const string Country = "country";
            public const string MarketingPreference = "marketingConditionAccepted";
            public const string TermsOfUseSigned = "termsAndConditionsAccepted";
            public const string FirstName = "firstName";
            public const string LastName = "lastName";
            public const string CompanyName = "companyName";
        }
    }
}
