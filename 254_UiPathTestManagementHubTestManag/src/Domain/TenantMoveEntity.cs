/*
 * Maps a tenant move operation and its steps. A TenantMoveEntity row holds the tenant, operation
 * id, role, state, a DB version number and optional start and end times. Its Steps collection
 * holds TenantMoveStepEntity rows in tmcore.TenantMoveSteps, linked back by TenantMoveId. Both
 * types carry creation and update stamps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("TenantMoves")]
    public class TenantMoveEntity : BaseGuidEntity, ICreationTracking, IModificationTracking
    {
        /// <summary>
        /// This property and the others up to EndTime have no Column attribute, so EF maps each one
        /// to a column of the same name by convention.
        /// </summary>
        public Guid TenantId { get; set; }

        public Guid OperationId { get; set; }

        public TenantMoveRole Role { get; set; }

        public TenantMoveState State { get; set; }

        public long DbVersionId { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        [Column("Created")]
        public DateTime Created { get; set; }

        [Column("Updated")]
        public DateTime Updated { get; set; }

        [Column("CreatedBy")]
        public Guid? CreatedBy { get; set; }

        [Column("UpdatedBy")]
        public Guid? UpdatedBy { get; set; }

        /// <summary>
        /// The ForeignKey attribute on a collection names the column on the child row, here each
        /// step's TenantMoveId, not a column of TenantMoves.
        /// </summary>
        [ForeignKey(nameof(TenantMoveStepEntity.TenantMoveId))]
        public virtual ICollection<TenantMoveStepEntity> Steps { get; set; }
    }

    /// <summary>
    /// This is the only table here that sets a schema; TenantMoves uses the context's default
    /// schema.
    /// </summary>
    [Table("TenantMoveSteps", Schema = "tmcore")]
    public class TenantMoveStepEntity : BaseGuidEntity, ICreationTracking, IModificationTracking
    {
        [Column("TenantMoveId")]
        public Guid TenantMoveId { get; set; }

        [Column("Name")]
        public string Name { get; set; }

        /// <summary>
        /// A step's state is free text, unlike the enum-typed State of the move itself.
        /// </summary>
        [Column("State")]
        public string State { get; set; }

        [Column("Arguments")]
        public string Arguments { get; set; }

        [Column("Created")]
        public DateTime Created { get; set; }

        [Column("CreatedBy")]
        public Guid? CreatedBy { get; set; }

        [Column("Updated")]
        public DateTime Updated { get; set; }

        [Column("UpdatedBy")]
        public Guid? UpdatedBy { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }

        public virtual TenantMoveEntity TenantMove { get; set; }
    }
}
