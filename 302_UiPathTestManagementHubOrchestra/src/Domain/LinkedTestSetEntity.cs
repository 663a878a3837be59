using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Domain;

[Table("LinkedTestSets")]
public class LinkedTestSetEntity : BaseGuidEntity, ITenantAware
{
    [Column("TestSetId")]
    public long TestSetId { get; set; }

    [Column("TestSetKey")]
    public Guid? TestSetKey { get; set; }

    /// <summary>
    /// Points to the local folder row's Guid id, not to the server's numeric folder id.
    /// </summary>
    [Column("FolderId")]
    public Guid FolderId { get; set; }

    [Column("Name")]
    public string Name { get; set; }

    [Column("Description")]
    public string Description { get; set; }

    [Column("SourceType")]
    public TestSetSourceType SourceType { get; set; }

    // Project where the Test Manager Hub test set belongs. Also called Test Manager Project Id
    [Column("TmProjectId")]
    public Guid TmProjectId { get; set; }

    // Where the Test Manager Hub test set belongs. Also called Test Manager Test Set Id
    [Column("TmTestSetId")]
    public Guid TmTestSetId { get; set; }

    [Column("CreationTime")]
    public DateTime CreationTime { get; set; }

    [Column("LastModificationTime")]
    public DateTime? LastModificationTime { get; set; }

    /// <summary>
    /// Soft delete flag; DeletionTime goes with it.
    /// </summary>
    [Column("IsDeleted")]
    public bool IsDeleted { get; set; }

    [Column("DeletionTime")]
    public DateTime? DeletionTime { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }

    /// <summary>
    /// Nullable, so the value may be unset and differ from false.
    /// </summary>
    [Column("EnableCoverage")]
    public bool? EnableCoverage { get; set; }
    [ForeignKey(nameof(FolderId))]
    public virtual FolderEntity Folder { get; set; }
}
