using System.Collections.Generic;
using UiPath.Studio.Governance.Models;

namespace UiPath.Studio.Core.Settings.Governance
{
    /// <summary>
    /// The core category of the governance policy: whether editing is allowed, and the experimental
    /// features turned on or off by name.
    /// </summary>
    public class GovernanceCoreConfig : GovernanceCategoryConfig
    {
        public bool AllowEdit { get; set; }

        public Dictionary<string, bool> ExperimentalFeaturesDictionary { get; set; }
    }
}
