/*
 * Carries a tenant's id, its optional owning account and soft-delete markers. Only the
 * four-argument constructor sets the tenant and account names in this class, while the ids and
 * deletion fields stay publicly settable.
 */
using System;

namespace UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;

public class TenantDto
{
    public TenantDto()
    {
    }

    public TenantDto(
        Guid tenantId,
        string tenantName,
        Guid? accountId,
        string accountName) : this()
    {
        Id = tenantId;
        TenantName = tenantName;
        AccountId = accountId;
        AccountName = accountName;
    }

    public Guid Id { get; set; }

    public Guid? AccountId { get; set; }

    public string TenantName { get; private set; }

    public string AccountName { get; private set; }

    public bool IsDeleted { get; set; }

    public DateTime? Deleted { get; set; }

    public Guid? DeletedBy { get; set; }
}
