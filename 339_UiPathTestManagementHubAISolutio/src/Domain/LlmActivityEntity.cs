using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.AISolutions.Abstractions.Enums;
using UiPath.TestManagementHub.AISolutions.Persistence.Migrations;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.AISolutions.Domain;

/// <summary>
/// One AI request tracked for an object (a requirement whose test cases are generated), with its
/// status and, once done, the model's response. Rows older than their retention are purged by
/// Created.
/// </summary>
[Table(MigrationConfig.TableLlmActivities)]
public class LlmActivityEntity : BaseGuidEntity, ITenantAware, ICreationTracking
{
    [Column(MigrationConfig.ColumnObjectId)]
    public Guid ObjectId { get; set; }

    [Column(MigrationConfig.ColumnObjectType)]
    public ObjectType ObjectType { get; set; }

    [Column(MigrationConfig.ColumnProjectId)]
    public Guid? ProjectId { get; set; }

    [Column(MigrationConfig.ColumnTenantId)]
    public Guid TenantId { get; set; }

    [Column(MigrationConfig.ColumnBackgroundTaskId)]
    public Guid? BackgroundTaskId { get; set; }

    [Column(MigrationConfig.ColumnActivityStatus)]
    public ActivityStatus ActivityStatus { get; set; }

    [Column(MigrationConfig.ColumnCreated)]
    public DateTime Created { get; set; } = DateTime.UtcNow;

    [Column(MigrationConfig.ColumnCreatedBy)]
    public Guid? CreatedBy { get; set; }

    [Column(MigrationConfig.ColumnResponse)]
    public string? Response { get; set; }
}
