/*
 * Maps one webhook connection to a row of the Connections table. The row holds the payload URL,
 * secret and authentication header kind, the event types it takes, its token, and the owning
 * tenant and project ids.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.WebHook.Connector.Extensions;

namespace UiPath.TestManagementHub.WebHook.Connector.Domain
{
    [Table("Connections")]
    public class WebHookConnectionEntity : BaseGuidEntity, IConnectionEntity, ITenantAware, IConnectorProjectAware
    {
        /// <summary>
        /// Column names are given explicitly, so renaming a property keeps its column mapping.
        /// </summary>
        [Column("PayloadUrl")]
        public string PayloadUrl { get; set; }

        [Column("Secret")]
        public string Secret { get; set; }

        [Column("AuthenticationHeaderType")]
        public WebHookAuthenticationHeader AuthenticationHeaderType { get; set; }

        [Column("TmProjectId")]
        public Guid TmProjectId { get; set; }

        [Column("AllowInsecureSsl")]
        public bool AllowInsecureSsl { get; set; }

        [Column("SupportsDefectStats")]
        public bool SupportsDefectStats { get; set; }

        [Column("EventTypes")]
        public EventTypes EventTypes { get; set; }

        [Column("Token")]
        public string Token { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }
    }
}
