/*
 * Stores one tenant's ServiceNow connection in the Connections table: server address, credentials
 * or token, the linked project and the defect type; mapping rows refer to it through ConnectionId.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Domain;

[Table("Connections")]
public class ServiceNowConnectionEntity : BaseGuidEntity, IConnectionEntity, ITenantAware, IConnectorProjectAware
{
    [Column("ServerUrl")]
    public string ServerUrl { get; set; }
    
    [Column("UserName")]
    public string UserName { get; set; }

    [Column("Password")]
    public string Password { get; set; }

    [Column("TmProjectId")]
    public Guid TmProjectId { get; set; }
    
    [Column("DefectType")]
    public string DefectType { get; set; }

    /// <summary>
    /// ServiceNowTestCaseHandler passes this value to the connection service's test case capability
    /// check before it queues an automation update.
    /// </summary>
    [Column("Token")]
    public string Token { get; set; }
    [Column("TenantId")]
    public Guid TenantId { get; set; }

    /// <inheritdoc />
    Guid IConnectionEntity.Id => Id;
}
