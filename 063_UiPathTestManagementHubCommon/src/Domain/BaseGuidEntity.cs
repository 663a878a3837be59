/*
 * Root entity type that maps a Guid Id property to the Id column.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.TestManagementHub.Common.Domain
{
    public class BaseGuidEntity
    {
        [Column("Id")]
        public Guid Id { get; set; }
    }
}
