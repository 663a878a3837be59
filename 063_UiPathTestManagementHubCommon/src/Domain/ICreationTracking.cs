/*
 * Creation timestamp plus a creator id that may be null.
 */
namespace UiPath.TestManagementHub.Common.Domain;

public interface ICreationTracking
{
    DateTime Created { get; set; }
    Guid? CreatedBy { get; set; }
}
