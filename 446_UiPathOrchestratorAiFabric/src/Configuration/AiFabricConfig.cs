using System;

namespace UiPath.Orchestrator.AiFabric.Configuration
{
    /// <summary>
    /// Where the machine learning service is reached and with which service credentials; the host
    /// fills it from its settings.
    /// </summary>
    public class AiFabricConfig
    {
        /// <summary>
        /// Base address of the platform's services; an address under it is sent through the
        /// platform client for the session's account and tenant, any other directly.
        /// </summary>
        public Uri OrganizationUri { get; set; }

        /// <summary>
        /// Address of the skills API.
        /// </summary>
        public Uri MLSkillUrl { get; set; }

        public string S2SClientId { get; set; }

        public string S2SClientSecret { get; set; }

        /// <summary>
        /// Serve the skills from memory instead of the service.
        /// </summary>
        public bool UseMockAiFabricClient { get; set; }
    }
}
