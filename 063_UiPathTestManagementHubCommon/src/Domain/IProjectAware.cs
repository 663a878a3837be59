/*
 * Entity belonging to one project through a settable Guid.
 */
namespace UiPath.TestManagementHub.Common.Domain;

public interface IProjectAware
{
    public Guid ProjectId { get; set; }
}
