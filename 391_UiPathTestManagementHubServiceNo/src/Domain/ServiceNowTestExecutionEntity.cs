/*
 * Maps a TestExecutions row that ties a Test Manager test execution to a SysId string for one
 * connection and tenant. ConnectionId also serves as the foreign key to the connection entity.
 */
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Domain;

[Table("TestExecutions")]
public class ServiceNowTestExecutionEntity : BaseGuidEntity, ITenantAware
{
    [Column("ConnectionId", Order = 1)]
    public Guid ConnectionId { get; set; }

    [Column("SysId")]
    public string SysId { get; set; }

    [Column("TmTestExecutionId", Order = 0)]
    public Guid TmTestExecutionId { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }

    [ForeignKey("ConnectionId")]
    public virtual ServiceNowConnectionEntity ServiceNowConnection { get; set; }
}
