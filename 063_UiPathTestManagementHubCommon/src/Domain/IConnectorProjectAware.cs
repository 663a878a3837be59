/*
 * Entity tied to a Test Manager project through a settable Guid.
 */
namespace UiPath.TestManagementHub.Common.Domain;

public interface IConnectorProjectAware
{
    public Guid TmProjectId { get; set; }
}
