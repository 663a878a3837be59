/*
 * Maps a requirement to Requirements and exposes it to search. ISearchableEntity surfaces Id and
 * Name, ObjKey is marked searchable, and label names are searchable through ObjectLabels. It links
 * to its project, its test case assignments and an optional connector requirement id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("Requirements")]
    [CorrespondingObjectType(ObjectType.Requirement)]
    public class RequirementEntity : BaseEntity, ITenantAware, IProjectAware, ISearchableEntity
    {
        [Column("ProjectId")]
        public Guid ProjectId { get; set; }

        [Column("ObjKey")]
        [SearchableProperty]
        public string ObjKey { get; set; }

        [Column("ContainerId")]
        public Guid ContainerId { get; set; }

        /// <summary>
        /// The property ForeignReference maps to the column ForeignRef, so raw SQL must use the
        /// shorter name.
        /// </summary>
        [Column("ForeignRef")]
        public string ForeignReference { get; set; }

        /// <summary>
        /// Related to connectors sync
        /// </summary>
        [Column("ConnectorRequirementId")]
        public Guid? ConnectorRequirementId { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }

        [ForeignKey("ProjectId")]
        public virtual ProjectEntity Project { get; set; }

        /// <summary>
        /// RequirementId names the foreign key on RequirementTestCaseAssignmentEntity, not a column
        /// of this table.
        /// </summary>
        [ForeignKey("RequirementId")]
        public virtual List<RequirementTestCaseAssignmentEntity> RequirementTestCaseAssignments { get; set; }

        [ForeignKey(nameof(ObjectLabelEntity.ObjectId))]
        [SearchableCollection(nameof(ObjectLabelEntity.Name), typeof(ObjectLabelEntity))]
        public virtual ICollection<ObjectLabelEntity> ObjectLabels { get; set; }

        /// <summary>
        /// Explicit interface members forward to the inherited Id and Name, so search code reads
        /// them through the interface without new public members on the class.
        /// </summary>
        Guid ISearchableEntity.Id => Id;
        string ISearchableEntity.Name => Name;
    }
}
