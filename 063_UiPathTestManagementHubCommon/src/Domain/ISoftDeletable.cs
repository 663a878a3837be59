/*
 * Soft deletion: a flag plus optional deletion time and user.
 */
namespace UiPath.TestManagementHub.Common.Domain;

public interface ISoftDeletable
{
    bool IsDeleted { get; set; }
    DateTime? Deleted { get; set; }
    Guid? DeletedBy { get; set; }
}
