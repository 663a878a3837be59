/*
 * Application service for credential store hosts. It maps DTOs to and from UiCredentialStoreHost
 * entities through CredentialStoreHostsManager, and replaces the secret with a placeholder in each
 * DTO it returns. Before a host is created or updated it must pass, in order: HTTPS when the proxy
 * options enforce it, a Base64 secret, then a health call and a credentials call on a client from
 * the hosted secure store client factory. An update that resends the placeholder keeps the stored
 * secret. Without force, a host still used by credential stores cannot be deleted; with force,
 * those stores are deleted first.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Dto.CredentialStores;
using UiPath.Orchestrator.Application.Extensions;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Application.OData;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Model.CredentialStore;
using UiPath.Orchestrator.Core.Services;
using UiPath.Orchestrator.Core.Services.CredentialStoreHosts;
using UiPath.Orchestrator.Core.Services.CredentialStores;
using UiPath.Orchestrator.Resources.Enums;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Core.Settings;

namespace UiPath.Orchestrator.Application.Services;

public class CredentialStoreHostsService : UiPathAppServiceBase, ICredentialStoreHostsService
{
    private readonly CredentialStoreHostsManager _credentialStoreHostsManager;
    private readonly IHostedSecureStoreClientFactory _hostedSecureStoreClientFactory;
    private readonly CredentialStoresManager _credentialStoresManager;
    private readonly CredentialsProxyOptions _credentialsProxyOptions;

    public CredentialStoreHostsService(
        CredentialStoreHostsManager credentialStoreHostsManager,
        IHostedSecureStoreClientFactory hostedSecureStoreClientFactory,
        CredentialStoresManager credentialStoresManager,
        IOptions<CredentialsProxyOptions> credentialsProxyOptions)
    {
        _credentialStoreHostsManager = credentialStoreHostsManager;
        _hostedSecureStoreClientFactory = hostedSecureStoreClientFactory;
        _credentialStoresManager = credentialStoresManager;
        // Value is read once at construction, so EnforceHttps stays fixed for this service
        // instance.
        _credentialsProxyOptions = credentialsProxyOptions.Value;
    }

    public async Task<QueryResult<CredentialStoreHostDto>> FindAllAsync(IQueryOptions<CredentialStoreHostDto, long> queryOptions)
    {
        var query = _credentialStoreHostsManager.FindAll()
            .ProjectTo<CredentialStoreHostDto>(Mapper, null, queryOptions.GetExpandProperties());

        // The list and the total count come from the same projected query through queryOptions, as
        // two awaited calls. Secrets are redacted afterwards on the loaded list.
        var credentialStoreHosts = await queryOptions.GetListAsync(query);
        var totalCount = await queryOptions.GetCountAsync(query);
        // Redaction works on the returned objects, not on the query, so stored secrets are read
        // but never returned.
        RedactSecrets(credentialStoreHosts);

        return new QueryResult<CredentialStoreHostDto>(credentialStoreHosts, totalCount);
    }

    public async Task<CredentialStoreHostDto> GetInstanceAsync(long id)
    {
        var credentialStoreHostPoco = await _credentialStoreHostsManager.GetInstanceAsync(id);
        var credentialStoreHostDto = Mapper.Map<CredentialStoreHostDto>(credentialStoreHostPoco);
        RedactSecrets(credentialStoreHostDto);

        return credentialStoreHostDto;
    }

    public async Task<CredentialStoreHostDto> CreateAsync(CredentialStoreHostDto credentialStoreHostDto)
    {
        var credentialStorePoco = MapToEntity(credentialStoreHostDto);

        // Validation runs on the mapped entity before CreateAsync, so a host that fails any check
        // is never stored.
        await CheckHostCredentials(credentialStorePoco);

        var createdHost = await _credentialStoreHostsManager.CreateAsync(credentialStorePoco);
        credentialStoreHostDto = Mapper.Map<CredentialStoreHostDto>(createdHost);
        RedactSecrets(credentialStoreHostDto);

        return credentialStoreHostDto;
    }

    public async Task UpdateAsync(CredentialStoreHostDto credentialStoreHostDto)
    {
        // The stored entity supplies the current URL and secret, and it is the object the DTO is
        // later mapped onto.
        var oldEntity = await _credentialStoreHostsManager.GetInstanceAsync(credentialStoreHostDto.Id, null, false);

        // A URL change combined with the placeholder secret is refused, so a stored secret is not
        // reused for a new URL. A URL change with the placeholder gives a BadRequest; the same URL
        // (ignoring case) with the placeholder keeps the old secret.
        if (!credentialStoreHostDto.Url.Equals(oldEntity.Url, StringComparison.OrdinalIgnoreCase)
            && credentialStoreHostDto.Secret.Equals(Placeholders.PasswordPlaceholder, StringComparison.OrdinalIgnoreCase))
        {
            throw new BadRequestException(ErrorCode.CredentialStoreHostUrlUpdateRequiresSecretResubmission, "CredentialStoreHostUrlUpdateRequiresSecretResubmission");
        }

        // Runs before mapping, so the checks and the saved entity use the real secret rather than
        // the placeholder.
        MergeSecrets(credentialStoreHostDto, oldEntity);

        // Maps into the existing entity object, so properties the mapping does not set keep their
        // loaded values.
        var credentialStorePoco = MapToEntity(credentialStoreHostDto, oldEntity);

        await CheckHostCredentials(credentialStorePoco);

        await _credentialStoreHostsManager.UpdateAsync(credentialStorePoco);
    }

    public async Task DeleteAsync(long id, bool? forceDelete)
    {
        await _credentialStoreHostsManager.GetInstanceAsync(id);

        // The disposable returned here disables organization unit filters until the end of the
        // using block. Linked stores are then found and deleted beyond the caller's own
        // organization units.
        using (UnitOfWorkManager.Current.DisableOrganizationUnitFilters())
        {
            var linkedCredentialStoreIds = await _credentialStoresManager.FindAll()
                .Where(x => x.HostId == id)
                .Select(x => x.Id)
                .ToArrayAsync();

            // A null forceDelete counts as false. Without force, a single linked store stops the
            // delete with CannotDeleteCredentialStoreHostInUse.
            if (!(forceDelete ?? false))
            {
                if (linkedCredentialStoreIds.Length != 0)
                {
                    throw new BadRequestException(ErrorCode.CannotDeleteCredentialStoreHostInUse, "CannotDeleteCredentialStoreHostInUse");
                }

                await _credentialStoresManager.EnsureNoRobotsLinkedToCredentialStore(linkedCredentialStoreIds);
                await _credentialStoresManager.EnsureNoAssetsLinkedToCredentialStore(linkedCredentialStoreIds);
                await _credentialStoresManager.EnsureNoBucketsLinkedToCredentialStore(linkedCredentialStoreIds);
            }

            // Linked stores are removed before the host itself.
            foreach (var credentialStoreId in linkedCredentialStoreIds)
            {
                await _credentialStoresManager.DeleteAsync(credentialStoreId);
            }

            await _credentialStoreHostsManager.DeleteAsync(id);
        }
    }

    public async Task<IEnumerable<string>> GetAvailableCredentialStoreTypes(long hostId)
    {
        var credentialStoreHostPoco = await _credentialStoreHostsManager.GetInstanceAsync(hostId);
        var hostedSecureStoreClient = await _hostedSecureStoreClientFactory.CreateClient(credentialStoreHostPoco);

        return await hostedSecureStoreClient.GetAvailableCredentialStoreTypes();
    }

    public async Task<IEnumerable<Orchestrator.Extensibility.Configuration.ConfigurationEntry>> GetSecureStoreConfiguration(long hostId, string storeTypeName)
    {
        var credentialStoreHostPoco = await _credentialStoreHostsManager.GetInstanceAsync(hostId);
        // A credential store object carrying only the type name is passed so the client can
        // describe that store type's configuration. It is not saved here.
        var hostedSecureStoreClient = await _hostedSecureStoreClientFactory.CreateClient(credentialStoreHostPoco, new UiCredentialStore { Type = storeTypeName });

        return hostedSecureStoreClient.GetConfiguration();
    }

    private UiCredentialStoreHost MapToEntity(CredentialStoreHostDto dto, UiCredentialStoreHost oldEntity = null)
    {
        // With an existing entity, the DTO is mapped into it and that same object is returned;
        // without one, a new entity is created.
        if (oldEntity != null)
        {
            return Mapper.Map(dto, oldEntity);
        }

        return Mapper.Map<UiCredentialStoreHost>(dto);
    }

    private async Task CheckHostCredentials(UiCredentialStoreHost credentialStoreHost)
    {
        // Checks stop at the first failure, and each failure throws a BadRequestException with its
        // own error code.
        if (_credentialsProxyOptions.EnforceHttps && !IsHTTPS(credentialStoreHost.Url))
        {
            throw new BadRequestException(ErrorCode.CredentialStoreHostUrlMustBeHttps, "CredentialStoreHostUrlMustBeHttps");
        }

        if (credentialStoreHost.Secret.SafeConvertFromBase64() == null)
        {
            throw new BadRequestException(ErrorCode.CredentialStoreHostBadSecretFormat, "CredentialStoreHostBadSecretFormat");
        }

        // The client is created only after both local checks pass, so malformed input never causes
        // a remote call.
        var storeClient = await _hostedSecureStoreClientFactory.CreateClient(credentialStoreHost);

        // Any exception from the health call, whatever its type, is replaced by one error code.
        // The same applies to the credentials call below.
        try
        {
            await storeClient.CheckHealth();
        }
        catch
        {
            throw new BadRequestException(ErrorCode.CredentialStoreHostHealthRequestFailed, "CredentialStoreHostHealthRequestFailed");
        }

        try
        {
            await storeClient.CheckCredentials();
        }
        catch
        {
            throw new BadRequestException(ErrorCode.CredentialStoreHostAuthHealthRequestFailed, "CredentialStoreHostAuthHealthRequestFailed");
        }
    }

    private static void RedactSecrets(IList<CredentialStoreHostDto> credentialStoreHostDtos)
    {
        foreach (var credentialStoreHostDto in credentialStoreHostDtos)
        {
            RedactSecrets(credentialStoreHostDto);
        }
    }

    /// <summary>
    /// Overwrites the secret in place. UpdateAsync treats this placeholder coming back as "keep the
    /// stored secret".
    /// </summary>
    private static void RedactSecrets(CredentialStoreHostDto credentialStoreHostDto)
    {
        credentialStoreHostDto.Secret = Placeholders.PasswordPlaceholder;
    }

    private static void MergeSecrets(CredentialStoreHostDto newCredentialStoreHostDto, UiCredentialStoreHost oldCredentialStoreHost)
    {
        // Leaves the DTO unchanged unless both objects exist, the stored secret is not blank, and
        // the new secret equals the placeholder by ==. A newly typed secret therefore passes
        // through as sent.
        if (newCredentialStoreHostDto is null || oldCredentialStoreHost is null || string.IsNullOrWhiteSpace(oldCredentialStoreHost.Secret) || newCredentialStoreHostDto.Secret != Placeholders.PasswordPlaceholder)
        {
            return;
        }

        newCredentialStoreHostDto.Secret = oldCredentialStoreHost.Secret;
    }

    internal static bool IsHTTPS(string inputUrl)
    {
        if (Uri.TryCreate(inputUrl, UriKind.Absolute, out var parsedUri))
        {
            return parsedUri.Scheme.Equals(Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase);
        }

        return false;
    }
}
