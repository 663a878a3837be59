/*
 * Records that one user belongs to one partition, and lets the ledger read that link through its
 * identity, custom data and entity name.
 */
using System;
using Infrastructure.Data.Entities;
using System.Runtime.Serialization;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.Platform.Ledger.Interfaces;

namespace Infrastructure.Data.Entities;

public class UserPartition : ILedgerEntity
{
	public Guid UserId { get; set; }
	public int PartitionId { get; set; }
	public DateTime CreationTime { get; set; }

	/// <summary>
	/// Excluded from data-contract serialization, so the user and partition objects are not written
	/// along with the ids.
	/// </summary>
	[IgnoreDataMember]
	public ApplicationUser User { get; set; }

	[IgnoreDataMember]
	public Partition Partition { get; set; }

	public object GetCustomData()
	{
		return this.ToLedgerUserPartition();
	}

	public string GetEntityId()
	{
		// Uses only the user id, so the same user's records in different partitions return the
		// same entity id.
		return this.UserId.ToString();
	}
	public string GetEntityName()
	{
		return this.GetType().Name;
	}
}
