using System;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Services;

namespace UiPath.TestManagementHub.WebApiCommon.Services.Impl;

/// <summary>
/// The database contexts' filters from the current operation context; the default tenant key
/// comes from the identity server settings.
/// </summary>
public class ConfigurationContextPropertiesProvider : IContextPropertiesProvider
{
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IOptions<IdentityServerConfiguration> _identityServerConfiguration;

    public ConfigurationContextPropertiesProvider(IOperationContextAccessor operationContextAccessor, IOptions<IdentityServerConfiguration> identityServerConfiguration)
    {
        _operationContextAccessor = operationContextAccessor;
        _identityServerConfiguration = identityServerConfiguration;
    }

    public bool TenantFilterDisabled => _operationContextAccessor.OperationContext.TenantFilterDisabled;

    public bool ProjectFilterDisabled => _operationContextAccessor.OperationContext.ProjectFilterDisabled;

    public bool SoftDeleteFilterDisabled => _operationContextAccessor.OperationContext.SoftDeleteFilterDisabled;

    public Guid? GetCurrentTenantKey() => _operationContextAccessor.OperationContext.TenantKey;

    public Guid? GetCurrentProjectId() => _operationContextAccessor.OperationContext.ProjectId;

    public Guid GetDefaultTenantKey() => _identityServerConfiguration.Value.GetDefaultTenantKey();
}
