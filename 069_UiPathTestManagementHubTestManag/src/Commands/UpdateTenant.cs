using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

/// <summary>
/// Updates a tenant's account and deletion state.
/// </summary>
public class UpdateTenant : CommandBase
{
    public Guid? AccountId { get; set; }

    /// <summary>
    /// The name of the tenant.
    /// </summary>
    public string TenantName { get; private set; }

    /// <summary>
    /// The org name of the tenant.
    /// </summary>
    public string AccountName { get; private set; }

    /// <summary>
    /// Specifies if the tenant should be deleted or undeleted.
    /// </summary>
    public bool IsDeleted { get; set; }

    /// <summary>
    /// Specifies the tenant's deleted time
    /// </summary>
    public DateTime? Deleted { get; set; }

    /// <summary>
    /// Specifies the user id of the user performing the delete operation
    /// </summary>
    public Guid? DeletedBy { get; set; }
}
