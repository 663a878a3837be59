/*
 * Maps a tenant-scoped row of the Folders table that pairs a folder's numeric FolderId with an
 * optional FolderKey Guid.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.Orchestrator.Domain;

[Table("Folders")]
public class FolderEntity : BaseGuidEntity, ITenantAware
{
    [Column("FolderId")]
    public long FolderId { get; set; }

    /// <summary>
    /// Nullable, so a folder row may carry only its numeric id.
    /// </summary>
    [Column("FolderKey")]
    public Guid? FolderKey { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }
}
