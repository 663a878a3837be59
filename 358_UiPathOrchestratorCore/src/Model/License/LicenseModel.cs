using System.Collections.Generic;

namespace UiPath.Orchestrator.Core.Model.License
{
    /// <summary>
    /// The host's active license, with the codes of the features it licenses.
    /// </summary>
    public class LicenseModel
    {
        public List<string> HostLicensedFeatures { get; set; } = new List<string>();

        /// <summary>
        /// True while no license has been registered.
        /// </summary>
        public bool Unregistred { get; set; } = true;

        public bool IsExpired { get; set; }

        /// <summary>
        /// The day the license ends; its administrators are mailed as it nears.
        /// </summary>
        public System.DateTime? ExpireDate { get; set; }
    }
}
