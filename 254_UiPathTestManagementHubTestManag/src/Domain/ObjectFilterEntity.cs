/*
 * Maps a filter to ObjectFilters. The filter is attached to any object located by ObjectId plus
 * ObjectType. FilterType selects the kind of filter and FilterExpression holds its text. Rows are
 * scoped by tenant and project and tracked for creation and modification, with no navigation
 * properties.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("ObjectFilters")]
    public class ObjectFilterEntity : BaseGuidEntity, ICreationTracking, IModificationTracking, ITenantAware, IProjectAware
    {
        /// <summary>
        /// Every column name is built with nameof, so a property rename changes the mapped column
        /// too.
        /// </summary>
        [Column(nameof(ObjectId))]
        public Guid ObjectId { get; set; }

        [Column(nameof(ObjectType))]
        public ObjectType ObjectType { get; set; }

        [Column(nameof(FilterType))]
        public FilterType FilterType { get; set; }

        /// <summary>
        /// Stored as a plain string; nothing here parses or checks the expression.
        /// </summary>
        [Column(nameof(FilterExpression))]
        public string FilterExpression { get; set; }

        [Column(nameof(TenantId))]
        public Guid TenantId { get; set; }

        [Column(nameof(ProjectId))]
        public Guid ProjectId { get; set; }

        [Column(nameof(Created))]
        public DateTime Created { get; set; }

        [Column(nameof(Updated))]
        public DateTime Updated { get; set; }

        [Column(nameof(CreatedBy))]
        public Guid? CreatedBy { get; set; }

        [Column(nameof(UpdatedBy))]
        public Guid? UpdatedBy { get; set; }
    }
}
