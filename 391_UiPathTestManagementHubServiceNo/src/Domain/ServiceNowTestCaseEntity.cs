/*
 * Mapping row in the TestCases table; TmEntityId is backed by TmTestCaseId.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Domain;

[Table("TestCases")]
public class ServiceNowTestCaseEntity : ServiceNowBaseEntity
{
    [Column("TmTestCaseId")]
    public Guid TmTestCaseId { get; set; }
    
    public override Guid TmEntityId
    {
        get => TmTestCaseId;
        set => TmTestCaseId = value;
    }

    /// <summary>
    /// Nullable, so a test case row can exist with no automation linked.
    /// </summary>
    [Column("AutomationId")]
    public Guid? AutomationId { get; set; }
}
