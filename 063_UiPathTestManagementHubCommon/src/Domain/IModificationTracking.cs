/*
 * Last update timestamp plus an updater id that may be null.
 */
namespace UiPath.TestManagementHub.Common.Domain;

public interface IModificationTracking
{
    DateTime Updated { get; set; }
    Guid? UpdatedBy { get; set; }
}
