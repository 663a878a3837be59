/*
 * Turns a UserPartition row into a LedgerUserPartition holding the user id, email, partition
 * global id and invitation flag. The three null checks run before any property is read, so a
 * missing user, email or partition raises LedgerException.
 */
using Infrastructure.Data.Entities;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Infrastructure.Data.Entities.Ledger;

namespace UiPath.IdentityServer.Infrastructure.Data.Entities;

public static class UserPartitionExtensions
{
    public static LedgerUserPartition ToLedgerUserPartition(this UserPartition userPartition)
    {
        if (userPartition.User is null)
        {
            throw new LedgerException("User data is null in UserPartition while converting to LedgerUserPartition.");
        }

        if (userPartition.User.NormalizedEmail is null)
        {
            throw new LedgerException("User NormalizedEmail is null in UserPartition while converting to LedgerUserPartition.");
        }

        if (userPartition.Partition is null)
        {
            throw new LedgerException("Partition data is null in UserPartition while converting to LedgerUserPartition.");
        }

        return new LedgerUserPartition
        {
            Id = userPartition.UserId,
            UserEmail = userPartition.User!.NormalizedEmail!.ToLowerInvariant(),
            OrganizationId = userPartition.Partition!.GlobalId,
            InvitationAccepted = userPartition.User.InvitationAccepted,
        };
    }
}
