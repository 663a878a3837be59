using System;

namespace UiPath.IdentityServer.Infrastructure.Data.Entities.Ledger;

/// <summary>
/// Maps a client secret to the organization (partition) that owns it.
/// </summary>
public class LedgerClientSecretToOrgnizationMapping
{
    public string ClientSecret { get; set; }

    public Guid PartitionId { get; set; }
}
