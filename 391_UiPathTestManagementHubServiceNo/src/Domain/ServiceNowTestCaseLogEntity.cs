/*
 * Records which ServiceNow result record (SysId) belongs to one test case in one test execution,
 * variation and connection, per tenant.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Domain;

[Table("TestCaseLogs")]
public class ServiceNowTestCaseLogEntity : BaseGuidEntity, ITenantAware
{
    /// <summary>
    /// The Order values put TmTestExecutionId, TmTestCaseId, VariationId and ConnectionId at
    /// positions 0 to 3; these are the same four fields ServiceNowTestCaseLogKey matches on.
    /// </summary>
    [Column("ConnectionId", Order = 3)]
    public Guid ConnectionId { get; set; }
    
    [Column("TmTestCaseId", Order = 1)]
    public Guid TmTestCaseId { get; set; }
    
    [Column("TmTestExecutionId", Order = 0)]
    public Guid TmTestExecutionId { get; set; }
        
    [Column("SysId")]
    public string SysId { get; set; }
    
    [Column("VariationId", Order = 2)]
    public string VariationId { get; set; }
    
    [Column("TenantId")]
    public Guid TenantId { get; set; }
    
    [ForeignKey("ConnectionId")]
    public virtual ServiceNowConnectionEntity ServiceNowConnection { get; set; }
}
