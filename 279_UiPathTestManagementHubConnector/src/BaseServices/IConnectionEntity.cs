/*
 * A stored connection that belongs to a tenant and a connector project, identified by an id and a
 * token, and linked to a TM project.
 */
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;

public interface IConnectionEntity: ITenantAware, IConnectorProjectAware
{
    Guid Id { get; }
    string Token { get; set; }
    Guid TmProjectId { get; set; }
}
