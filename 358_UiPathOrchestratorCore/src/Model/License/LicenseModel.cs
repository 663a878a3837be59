using System.Collections.Generic;

namespace UiPath.Orchestrator.Core.Model.License
{
    /// <summary>
    /// The host's active license, with the codes of the features it licenses.
    /// </summary>
    public class LicenseModel
    {
        public List<string> HostLicensedFeatures { get; set; } = new List<string>();
    }
}
