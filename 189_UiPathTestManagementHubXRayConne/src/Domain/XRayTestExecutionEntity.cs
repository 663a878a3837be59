/*
 * Entity for the TestExecutions table that links a test management execution and its run number to
 * an optional Jira id and key, owned by a connection and a tenant. Besides the execution's name,
 * times and status, it keeps a sync status and sync timestamp. JiraId here is a nullable long,
 * unlike the int JiraId of XRayTestCaseEntity, so a row may have no Jira id.
 */
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;

namespace UiPath.TestManagementHub.XRay.Connector.Domain;

[Table("TestExecutions")]
public class XRayTestExecutionEntity : BaseGuidEntity, ITenantAware
{
    [Column("ConnectionId")] 
    public Guid ConnectionId { get; set; }

    [Column("TmTestExecutionId")]
    public Guid TmTestExecutionId { get; set; }

    [Column("JiraId")]
    public long? JiraId { get; set; }
    
    [Column("JiraKey")]
    public string? JiraKey { get; set; }
    
    [Column("Name")] 
    public string? Name { get; set; }
        
    [Column("ExecutionStart")]
    public DateTime? ExecutionStart { get; set; }
    
    [Column("ExecutionFinished")]
    public DateTime? ExecutionFinished { get; set; }

    [Column("SyncStatus")]
    public SyncStatus SyncStatus { get; set; }

    [Column("SyncTimestamp")]
    public DateTime? SyncTimestamp { get; set; }
        
    [Column("Status")]
    public TestExecutionStatus Status { get; set; }
    
    [Column("TenantId")]
    public Guid TenantId { get; set; }

    [Column("RunId")]
    public int RunId { get; set; }

    /// <summary>
    /// ForeignKey ties this navigation to ConnectionId, the same connection link that
    /// XRayTestCaseEntity uses.
    /// </summary>
    [ForeignKey(nameof(ConnectionId))]
    public virtual XRayConnectionEntity XRayConnection { get; set; }
}
