/*
 * Abstract base for mapping rows that pair a ServiceNow record (SysId) with a test management
 * entity, scoped by connection, project and tenant; each subclass maps TmEntityId onto its own id
 * column.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Domain;

public abstract class ServiceNowBaseEntity : BaseGuidEntity, ITenantAware
{
    [NotMapped]
    public abstract Guid TmEntityId { get; set; }

    [Column("ConnectionId")]
    public Guid ConnectionId { get; set; }
    
    [Column("SysId")]
    public string SysId { get; set; }
    
    [Column("TmProjectId")]
    public Guid TmProjectId { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }
    
    [ForeignKey("ConnectionId")]
    public virtual ServiceNowConnectionEntity ServiceNowConnection { get; set; }
}
