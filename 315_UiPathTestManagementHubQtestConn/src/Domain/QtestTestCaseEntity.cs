/*
 * Maps a row of the TestCases table that pairs a qTest test case's integer id with a Test Manager
 * test case Guid within one connection, tenant and project.
 */
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.Qtest.Connector.Domain;

[Table("TestCases")]
public class QtestTestCaseEntity: BaseGuidEntity, ITenantAware
{
    [Column("ConnectionId")]
    public Guid ConnectionId { get; set; }

    [Column("QtestId")]
    public int QtestId { get; set; }

    [Column("TmTestCaseId")]
    public Guid TmTestCaseId { get; set; }
    
    [Column("TmProjectId")]
    public Guid TmProjectId { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }
    
    /// <summary>
    /// Null when no automation is linked; QtestTestCaseHandler checks this on delete to decide
    /// whether to queue an automation-clearing task.
    /// </summary>
    [Column("AutomationId")]
    public Guid? AutomationId { get; set; }
}
