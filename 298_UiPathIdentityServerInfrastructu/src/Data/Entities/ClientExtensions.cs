/*
 * Converts IdentityServer client secrets and client details into ledger mapping records tied to a
 * partition id, and derives an entity id and name for a secret. Each mapping method and
 * GetEntityId validates first and throws LedgerException when the secret, its value, the detail or
 * its client is null. This gives callers a ledger-specific error rather than a null reference.
 */
using System;
using Duende.IdentityServer.EntityFramework.Entities;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Infrastructure.Data.Entities.Ledger;

namespace UiPath.IdentityServer.Infrastructure.Data.Entities;

public static class ClientExtensions
{
    public static LedgerClientSecretToOrgnizationMapping ToLedgerClientSecretToOrgnizationMapping(this ClientSecret clientSecret, Guid partitionId)
    {
        ValidateClientSecret(clientSecret);
        return new LedgerClientSecretToOrgnizationMapping()
        {
            ClientSecret = clientSecret.Value,
            PartitionId = partitionId,
        };
    }

    public static LedgerClientIdToOrgnizationMapping ToLedgerClientIdToOrgnizationMapping(this ClientDetail clientDetail, Guid partitionId)
    {
        ValidateClient(clientDetail);
        return new LedgerClientIdToOrgnizationMapping()
        {
            ClientId = clientDetail.Client.ClientId,
            PartitionId = partitionId,
        };
    }

    public static string GetEntityId(this ClientSecret clientSecret)
    {
        ValidateClientSecret(clientSecret);
        // After validation Value is non-null, so the null-forgiving operator only silences the
        // compiler.
        return clientSecret.Value.ToString()!;
    }

    private static void ValidateClientSecret(ClientSecret clientSecret)
    {
        if (clientSecret is null || clientSecret.Value is null)
        {
            throw new LedgerException($"ClientSecret is not available while converting to LedgerClientSecretToOrgnizationMapping.");
        }
    }

    private static void ValidateClient(ClientDetail clientDetail)
    {
        if (clientDetail is null || clientDetail.Client is null)
        {
            throw new LedgerException($"ClientDetail is not available while converting to LedgerClientToOrgnizationMapping.");
        }
    }

    public static string GetEntityName(this ClientSecret clientSecret)
    {
        // This returns the runtime type name, so a subclass of ClientSecret reports its own name;
        // there is no null check here.
        return clientSecret.GetType().Name;
    }
}
