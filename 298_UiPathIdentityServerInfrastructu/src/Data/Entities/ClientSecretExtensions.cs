/*
 * Turns an IdentityServer4 client secret into a ledger mapping that ties the secret's value to a
 * partition, and derives an entity id and name for it. Conversion and id lookup share one null
 * check, so both throw LedgerException the same way.
 */
using System;
using IdentityServer4.EntityFramework.Entities;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Infrastructure.Data.Entities.Ledger;

namespace UiPath.IdentityServer.Infrastructure.Data.Entities;

public static class ClientSecretExtensions
{
    public static LedgerClientSecretToOrgnizationMapping ToLedgerClientSecretToOrgnizationMapping(this ClientSecret clientSecret, Guid partitionId)
    {
        ValidateClientSecret(clientSecret);

        return new LedgerClientSecretToOrgnizationMapping
        {
            ClientSecret = clientSecret.Value,
            PartitionId = partitionId
        };
    }

    public static string GetEntityId(this ClientSecret clientSecret)
    {
        ValidateClientSecret(clientSecret);

        return clientSecret.Value.ToString();
    }

    private static void ValidateClientSecret(ClientSecret clientSecret)
    {
        // A secret object whose Value is null is rejected too. The message names the conversion
        // even when GetEntityId is the caller.
        if (clientSecret is null || clientSecret.Value is null)
        {
            throw new LedgerException("ClientSecret is not available while converting to LedgerClientSecretToOrgnizationMapping.");
        }
    }

    public static string GetEntityName(this ClientSecret clientSecret)
    {
        // This uses the runtime type, so a ClientSecret subclass yields the subclass's name.
        return clientSecret.GetType().Name;
    }
}
