/*
 * Maps a label to ObjectLabels. The label is attached to an object by ObjectId and ObjectType
 * within a project, and SystemLabel marks system labels. Its Name comes from the base class, which
 * RequirementEntity's searchable label collection reads.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("ObjectLabels")]
    public class ObjectLabelEntity : BaseEntity, ITenantAware, IProjectAware
    {
        /// <summary>
        /// RequirementEntity's ObjectLabels collection joins through this column to the
        /// requirement's key.
        /// </summary>
        [Column(nameof(ObjectId))]
        public Guid ObjectId { get; set; }

        [Column(nameof(ObjectType))]
        public ObjectType ObjectType { get; set; }

        [Column(nameof(ProjectId))]
        public Guid ProjectId { get; set; }

        [Column(nameof(SystemLabel))]
        public bool SystemLabel { get; set; }

        [Column(nameof(TenantId))]
        public Guid TenantId { get; set; }

        [ForeignKey(nameof(ProjectId))]
        public virtual ProjectEntity Project { get; set; }
    }
}
