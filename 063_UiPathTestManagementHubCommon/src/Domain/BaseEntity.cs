/*
 * Base for entities with a Guid id, name, description, and creation and update times and users,
 * each mapped to a column of the same name.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.TestManagementHub.Common.Domain
{
    public abstract class BaseEntity : BaseGuidEntity, ICreationTracking, IModificationTracking
    {
        /// <summary>
        /// Name is marked searchable; Description is not.
        /// </summary>
        [Column("Name")]
        [SearchableProperty]
        public string? Name { get; set; }

        [Column("Description")]
        public string? Description { get; set; }

        [Column("Created")]
        public DateTime Created { get; set; }

        [Column("Updated")]
        public DateTime Updated { get; set; }

        [Column("CreatedBy")]
        public Guid? CreatedBy { get; set; }

        [Column("UpdatedBy")]
        public Guid? UpdatedBy { get; set; }
    }
}
