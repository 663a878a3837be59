using System;

namespace UiPath.Orchestrator.Packages
{
    /// <summary>
    /// A feed served by another server, at its URL, with the credentials it takes.
    /// </summary>
    public class ExternalFeedInfo : FeedInfo
    {
        public Uri Url { get; set; }

        public FeedAuthenticationType AuthenticationType { get; set; }

        public string ApiKey { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// The password as stored (protected).
        /// </summary>
        public string EncryptedPassword { get; set; }

        public string ClearTextPassword { get; set; }
    }
}
