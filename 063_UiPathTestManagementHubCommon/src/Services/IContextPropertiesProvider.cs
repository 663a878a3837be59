/*
 * Current tenant and project ids, a default tenant key, and flags for disabled tenant, project and
 * soft-delete filters.
 */
namespace UiPath.TestManagementHub.Common.Services;

using System;

public interface IContextPropertiesProvider
{
    bool TenantFilterDisabled { get; }

    bool ProjectFilterDisabled { get; }

    bool SoftDeleteFilterDisabled { get; }

    Guid? GetCurrentTenantKey();

    Guid? GetCurrentProjectId();

    Guid GetDefaultTenantKey();
}
