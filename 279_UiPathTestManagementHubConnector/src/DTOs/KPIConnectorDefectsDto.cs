using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs
{
    /// <summary>
    /// KPI that applies over connector and attached project
    /// </summary>
    public class KPIConnectorDefectsDto
    {

        /// <summary>
        /// Total count; the other counts are subsets of it by severity or state.
        /// </summary>
        [JsonProperty("totalDefects")]
        public int TotalDefects { get; set; }

        /// <summary>
        /// Critical defects corresponds to defects count that have critical Severity
        /// </summary>
        [JsonProperty("criticalDefects")]
        public int CriticalDefects { get; set; }

        /// <summary>
        /// Moderated defects
        /// </summary>
        [JsonProperty("moderateDefects")]
        public int ModerateDefects { get; set; }

        /// <summary>
        /// Open defects count  
        /// </summary>
        [JsonProperty("openDefects")]
        public int OpenDefects { get; set; }

        /// <summary>
        /// Closed defecs
        /// </summary>
        [JsonProperty("closedDefects")]
        public int ClosedDefects { get; set; }

        /// <summary>
        /// Connector Status.
        /// Error: A problem occured during data calculation: Permission denied, authentication problems, unreachable URL etc
        /// Warning:  A potential problem might occur
        /// Success: Connector performed as sucessfully
        /// </summary>
        [JsonProperty("status")]
        public ConnectorKPIStatus Status { get; set; }

        /// <summary>
        /// Criteria for computation of CriticalDefects. Must be build in InSource accoring to connector functionality
        /// </summary>
        [JsonProperty("criticalDefectsLink")]
        public string CriticalDefectsLink { get; set; }

        /// <summary>
        /// Connector identifier
        /// </summary>
        [JsonProperty("connectorId")]
        public Guid ConnectorId { get; set; }

        /// <summary>
        /// Connector Type
        /// </summary>
        [JsonProperty("connectorType")]
        public string ConnectorType { get; set; }
    }
}
