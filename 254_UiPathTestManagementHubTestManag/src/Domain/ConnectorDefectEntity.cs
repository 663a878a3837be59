/*
 * Maps a row of the ConnectorDefects table. The row ties an external key and link to a defect's
 * Guid for one tenant.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("ConnectorDefects")]
    public class ConnectorDefectEntity : BaseGuidEntity, ITenantAware
    {
        [Column("ExternalKey")]
        public string ExternalKey { get; set; }

        [Column("ExternalLink")]
        public string ExternalLink { get; set; }

        /// <summary>
        /// DefectId is a bare Guid with no navigation property or ForeignKey attribute here.
        /// </summary>
        [Column("DefectId")]
        public Guid DefectId { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }
    }
}
