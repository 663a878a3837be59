namespace UiPath.Orchestrator.Core.IdentityServer
{
    /// <summary>
    /// The identity service the orchestrator works with: its address, whether robot registrations
    /// (Enabled) and the sync of users, tenants, settings and templates (OnPremEnabled) go to it,
    /// and the client the password sign-in uses.
    /// </summary>
    public class IdentityServerConfiguration
    {
        public string Authority { get; set; }

        public bool Enabled { get; set; }

        public bool OnPremEnabled { get; set; }

        public string RopcClientId { get; set; }

        public string RopcClientSecret { get; set; }
    }
}
