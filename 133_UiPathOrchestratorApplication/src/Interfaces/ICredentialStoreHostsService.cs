/*
 * Application service contract for credential store hosts: querying with paged results, reading,
 * creating, updating and deleting by id, listing the store types available on a host, and fetching
 * one store type's configuration entries. ITransientDependency registers implementations as
 * transient.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Application.Services;
using Abp.Dependency;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Dto.CredentialStores;
using UiPath.Orchestrator.Application.OData;
using UiPath.Orchestrator.Extensibility.Configuration;

namespace UiPath.Orchestrator.Application.Interfaces;

public interface ICredentialStoreHostsService: IApplicationService, ITransientDependency
{
    Task<QueryResult<CredentialStoreHostDto>> FindAllAsync(IQueryOptions<CredentialStoreHostDto, long> queryOptions);
    Task<CredentialStoreHostDto> GetInstanceAsync(long id);
    Task<CredentialStoreHostDto> CreateAsync(CredentialStoreHostDto credentialStoreHostDto);
    Task UpdateAsync(CredentialStoreHostDto credentialStoreHostDto);
    Task DeleteAsync(long id, bool? forceDelete);
    Task<IEnumerable<string>> GetAvailableCredentialStoreTypes(long hostId);
    Task<IEnumerable<ConfigurationEntry>> GetSecureStoreConfiguration(long hostId, string storeTypeName);
}
