using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Assets;
using UiPath.Orchestrator.Core.Model.Blobs;
using UiPath.Orchestrator.Core.Model.CredentialStore;
using UiPath.Orchestrator.Core.Model.Robot;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Core.Services.CredentialStores;

/// <summary>
/// The tenant's credential stores, and the checks that robots, assets and buckets no longer keep
/// their secrets in them.
/// </summary>
public class CredentialStoresManager : EntityManager<UiCredentialStore>
{
    private readonly IRepository<UiRobotCredential, long> _robotCredentials;
    private readonly IRepository<UiAssetValue, long> _assetValues;
    private readonly IRepository<UiBucket, long> _buckets;

    public CredentialStoresManager(IUiPathRepository<UiCredentialStore> mainRepo, IRepository<UiRobotCredential, long> robotCredentials,
        IRepository<UiAssetValue, long> assetValues, IRepository<UiBucket, long> buckets)
        : base(mainRepo)
    {
        _robotCredentials = robotCredentials;
        _assetValues = assetValues;
        _buckets = buckets;
    }

    public async Task EnsureNoRobotsLinkedToCredentialStore(IReadOnlyCollection<long> credentialStoreIds)
        => EnsureUnused(await _robotCredentials.CountAsync(x => x.CredentialStoreId != null && credentialStoreIds.Contains(x.CredentialStoreId.Value)));

    public async Task EnsureNoAssetsLinkedToCredentialStore(IReadOnlyCollection<long> credentialStoreIds)
        => EnsureUnused(await _assetValues.CountAsync(x => x.CredentialStoreId != null && credentialStoreIds.Contains(x.CredentialStoreId.Value)));

    public async Task EnsureNoBucketsLinkedToCredentialStore(IReadOnlyCollection<long> credentialStoreIds)
        => EnsureUnused(await _buckets.CountAsync(x => x.CredentialStoreId != null && credentialStoreIds.Contains(x.CredentialStoreId.Value)));

    private static void EnsureUnused(int linkedCount)
    {
        if (linkedCount != 0)
        {
            throw new BadRequestException(ErrorCode.CannotDeleteCredentialStoreInUse, "CannotDeleteCredentialStoreInUse");
        }
    }
}
