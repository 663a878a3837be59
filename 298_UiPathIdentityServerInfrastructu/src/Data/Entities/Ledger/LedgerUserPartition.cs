using System;

namespace UiPath.IdentityServer.Infrastructure.Data.Entities.Ledger;

/// <summary>
/// A user's membership of an organization as the ledger carries it (Id is the user's id).
/// </summary>
public class LedgerUserPartition : LedgerMessageEntity<Guid>
{
    public string UserEmail { get; set; }

    public Guid OrganizationId { get; set; }

    public bool InvitationAccepted { get; set; }
}
