/*
 * Criteria for counting defects of one connector type, project key and defect type. Optional
 * status and priority values come with two flags, StatusEqual and PriorityEqual, that start as
 * true.
 */
namespace UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs
{
    public class DefectCountModel
    {
        public DefectCountModel(string connectorType, string projectKey, string defectType)
        {
            ConnectorType = connectorType;
            ProjectKey = projectKey;
            DefectType = defectType;
        }

        public string ConnectorType { get; set; }
        public string ProjectKey { get; set; }
        public string DefectType { get; set; }

        public string Status { get; set; }

        public string Priority { get; set; }

        public bool StatusEqual { get; set; } = true;
        public bool PriorityEqual { get; set; } = true;
    }
}
