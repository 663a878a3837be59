/*
 * Creates, fetches and deletes connections by id, and extends ITokenCheckService so the same
 * service can resolve a URL token to its tenant.
 */
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;

public interface IConnectionService<TConnectionDto, TCreateCommand>
    : ITokenCheckService
{
    Task<TConnectionDto> CreateAsync(TCreateCommand createConnection);
    Task DeleteAsync(Guid id);
    Task<TConnectionDto> GetByIdAsync(Guid id);
}
