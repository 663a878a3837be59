/*
 * Entity for the TestCases table that links a Jira test case, by numeric JiraId and JiraKey, to a
 * test management test case and project, under a tenant. It has an optional automation id and
 * belongs to one connection.
 */
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.XRay.Connector.Domain;

[Table("TestCases")]
public class XRayTestCaseEntity : BaseGuidEntity, ITenantAware
{
    [Column("ConnectionId")] 
    public Guid ConnectionId { get; set; }
    
    [Column("JiraId")] 
    public int JiraId { get; set; }
    
    [Column("JiraKey")] 
    public string JiraKey { get; set; }
    
    [Column("TmTestCaseId")] 
    public Guid TmTestCaseId { get; set; }
    
    [Column("TmProjectId")] 
    public Guid TmProjectId { get; set; }
    
    [Column("AutomationId")]
    public Guid? AutomationId { get; set; }
    
    [Column("TenantId")]
    public Guid TenantId { get; set; }

    /// <summary>
    /// ForeignKey makes ConnectionId the key this navigation loads its connection by.
    /// </summary>
    [ForeignKey(nameof(ConnectionId))]
    public virtual XRayConnectionEntity XRayConnection { get; set; }
}
