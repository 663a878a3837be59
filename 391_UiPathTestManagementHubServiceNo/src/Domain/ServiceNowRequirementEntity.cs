/*
 * Mapping row in the Requirements table; TmEntityId reads and writes TmRequirementId, so
 * base-class code can work on requirements without knowing that column.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Domain;

[Table("Requirements")]
public class ServiceNowRequirementEntity : ServiceNowBaseEntity
{
    [Column("TmRequirementId")]
    public Guid TmRequirementId { get; set; }
    
    public override Guid TmEntityId
    {
        get => TmRequirementId;
        set => TmRequirementId = value;
    }
}
