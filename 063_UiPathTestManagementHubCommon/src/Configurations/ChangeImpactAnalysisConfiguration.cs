/*
 * Wraps the SAP change-impact settings; IsEmptyOrDefault treats a null SapConfiguration the same
 * as one that holds only its defaults.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations;

public class ChangeImpactAnalysisConfiguration
{


    public bool IsEmptyOrDefault()
    {
        return SapConfiguration == null || SapConfiguration.IsEmptyOrDefault();
    }

    #region Properties

    [JsonProperty("SapConfiguration")]
    public SapChangeImpactAnalysisConfiguration SapConfiguration { get; set; }
        = new SapChangeImpactAnalysisConfiguration();

    #endregion
}
