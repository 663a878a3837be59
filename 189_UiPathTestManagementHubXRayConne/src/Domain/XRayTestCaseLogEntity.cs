/*
 * Entity for the TestCaseLogs table, one result row for a test case within a test execution, with
 * optional start and end times and a variation, scoped by tenant. XRayTestCaseLogKey locates a row
 * by TestCaseId, TestExecutionId, RunId and VariationId together.
 */
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Enums;

namespace UiPath.TestManagementHub.XRay.Connector.Domain;

[Table("TestCaseLogs")]
public class XRayTestCaseLogEntity : BaseGuidEntity, ITenantAware
{
    [Column("TestCaseId")]
    public Guid TestCaseId { get; set; }
    
    [Column("TestExecutionId")]
    public Guid TestExecutionId { get; set; }
    
    [Column("VariationId")]
    public string? VariationId { get; set; }

    [Column("ExecutionStart")]
    public DateTime? ExecutionStart { get; set; }
    
    [Column("ExecutionEnd")]
    public DateTime? ExecutionEnd { get; set; }
    
    [Column("Result")]
    public Result Result { get; set; }
    
    [Column("TenantId")]
    public Guid TenantId { get; set; }

    [Column("RunId")]
    public int RunId { get; set; }
}
