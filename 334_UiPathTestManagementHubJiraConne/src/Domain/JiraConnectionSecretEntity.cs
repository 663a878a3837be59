/*
 * Maps one row of ConnectionSecrets: a secret tied to a single Jira connection through
 * ConnectionId, with its expiry time, an optional test-management user and the tenant. The
 * JiraConnection navigation resolves through that same ConnectionId foreign key.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.Jira.Connector.Domain;

[Table("ConnectionSecrets")]
public class JiraConnectionSecretEntity : BaseGuidEntity, ITenantAware
{
    [Column("Secret")] public string Secret { get; set; }

    [Column("ConnectionId")] public Guid ConnectionId { get; set; }

    [Column("ValidTill")] public DateTime ValidTill { get; set; }

    [Column("TMUserId")] public Guid? TMUserId { get; set; }

    [Column("TenantId")] public Guid TenantId { get; set; }

    [ForeignKey("ConnectionId")]
    public virtual JiraConnectionEntity JiraConnection { get; set; }
    
}
