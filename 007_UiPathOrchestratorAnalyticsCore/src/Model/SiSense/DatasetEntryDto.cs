using System;

namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense
{
    /// <summary>
    /// A dataset row as a table source describes it, before it is stored and added to its cube.
    /// </summary>
    public class DatasetEntryDto
    {
        public Guid Uuid { get; set; }

        public string JsonColumns { get; set; }

        public string JsonPath { get; set; }

        public string TableName { get; set; }

        public int TenantId { get; set; }

        public string CubeId { get; set; }

        public string ProcessName { get; set; }

        public string QueueName { get; set; }

        public string GroupName { get; set; }

        public DateTime CreationTime { get; set; }

        public long OrganizationUnitId { get; set; }
    }
}
