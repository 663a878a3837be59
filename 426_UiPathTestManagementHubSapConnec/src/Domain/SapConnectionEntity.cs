/*
 * Maps one SAP connection row to the Connections table through data annotations. The row holds
 * connection settings, credentials, a polling schedule, an attachment reference and heatmap ratios
 * for one tenant and project. The AutoMapper profile builds it from CreateSapConnection and copies
 * it into SapConnectionDto, SapConfiguration and HeatmapSapRfcRequestDto, and the connection
 * handler reads it when a connector is deleted.
 */
using System;
using UiPath.TestManagementHub.Common.Domain;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using UiPath.TestManagementHub.Heatmap.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.Sap.Connector.Domain
{
    [Table("Connections")]
    public class SapConnectionEntity : IConnectionEntity, ITenantAware, IConnectorProjectAware
    {
        [Column("Id")]
        public Guid Id { get; set; }

        [Column("DataSource")]
        public string DataSource { get; set; }

        [Column("IPAddress")]
        public string IPAddress { get; set; }
       
        [Column("SystemName")]
        public string SystemName { get; set; }

        [Column("SystemNumber")]
        public string SystemNumber { get; set; }

        [Column("Client")]
        public string Client { get; set; }

        /// <summary>
        /// The property is Username but the attribute names the column UserName, so the stored
        /// column name comes from the attribute and not from the property.
        /// </summary>
        [Column("UserName")]
        public string Username { get; set; }

        [Column("Password")]
        public string Password { get; set; }

        [Column("Token")]
        public string Token { get; set; }

        [Column("TmProjectId")]
        public Guid TmProjectId { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }

        [Column("PollingInterval")]
        public int PollingInterval { get; set; }

        [Column("TimeUnit")]
        public string TimeUnit { get; set; }

        /// <summary>
        /// Nullable, so the row can hold no polling time at all.
        /// </summary>
        [Column("LastRequirementsPolling")]
        public DateTime? LastRequirementsPolling { get; set; }

        [Column("FileName")]
        public string FileName { get; set; }

        /// <summary>
        /// The delete handler reads this and removes the attachment only when DataSource is
        /// uploadFromCSV.
        /// </summary>
        [Column("AttachmentId")]
        public Guid AttachmentId { get; set; }

        /// <summary>
        /// The five ratios are nullable and arrive through SapConfiguration, where the profile
        /// fills them from the heatmap request's User, Execution, Time, Object and Intensity
        /// values.
        /// </summary>
        [Column("UserRatio")]
        public int? UserRatio { get; set; }

        [Column("ExecutionRatio")]
        public int? ExecutionRatio { get; set; }

        [Column("TimeRatio")]
        public int? TimeRatio { get; set; }

        [Column("ObjectRatio")]
        public int? ObjectRatio { get; set; }

        [Column("IntensityRatio")]
        public int? IntensityRatio { get; set; }
    }
}
