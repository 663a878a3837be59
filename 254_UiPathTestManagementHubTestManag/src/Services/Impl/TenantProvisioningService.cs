/*
 * Creates or updates tenant records after validating the input. AssureTenantAsync is an upsert: it
 * updates an existing tenant, otherwise creates one, and falls back to an update if the insert
 * hits a duplicate key. CreateTenantAsync creates without that fallback. The OnAfterCreate
 * override grants the Everyone directory entry the Project Creator role, inside an operation
 * context set to the created tenant and its account.
 */
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Abstractions;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

[UnitOfWork(readOnly: true)]
public class TenantProvisioningService : BaseEntityWithIdService<TestManagementDbContext, TenantEntity, TenantDto>, ITenantProvisioningService
{
    private readonly IValidationService _validationService;
    private readonly ITenantPermissionService _tenantPermissionService;


    public TenantProvisioningService(
        IDbContextProvider<TestManagementDbContext> dbContextProvider,
        IServiceUtilities<TenantProvisioningService> serviceUtilities,
        IValidationService validationService,
        IServiceProvider serviceProvider)
        : base(dbContextProvider, serviceUtilities)
    {
        _validationService = validationService;
        // The permission service is resolved from the provider once, at construction, and reused
        // for every role grant made after a create.
        _tenantPermissionService = serviceProvider.GetRequiredService<ITenantPermissionService>();
    }

    public async Task<TenantDto> AssureTenantAsync(TenantDto tenantInfo)
    {
        await _validationService.ValidateAsync(tenantInfo);

        var tenant = await FindEntityByIdAsync(tenantInfo.Id);
        if (tenant != null)
        {
            var updated = await UpdateEntityAsync(Map<UpdateTenant>(tenantInfo), tenantInfo.Id);
            return MapToDto(updated);
        }

        // The insert can still fail on a duplicate key if another request inserted the same Id
        // between the lookup above and this call. That case is turned into an update, so
        // concurrent calls for one tenant both finish normally instead of one of them throwing.
        try
        {
            var created = await CreateEntityAsync(Map<CreateTenant>(tenantInfo));
            return MapToDto(created);
        }
        catch (Exception ex) when (ex.IsDuplicateKeyException())
        {
            var updated = await UpdateEntityAsync(Map<UpdateTenant>(tenantInfo), tenantInfo.Id);
            return MapToDto(updated);
        }
    }
    public async Task<TenantDto> CreateTenantAsync(CreateTenant cmd)
    {
        await _validationService.ValidateAsync(cmd);

        var created = await CreateEntityAsync(cmd);

        return MapToDto(created);
    }

    protected override IQueryable<TenantEntity> GetQueryable()
    {
        // Every query built from this override leaves out rows whose Id is Guid.Empty.
        return base.GetQueryable()
            .Where(tenant => tenant.Id != Guid.Empty);
    }

    protected override async Task OnAfterCreate(TenantEntity entity, ICommand command)
    {
        // The operation context is scoped to the new tenant and its account until the method
        // returns. The role grant below therefore runs for the created entity rather than under
        // the caller's context.
        using var opctx = _operationContextAccessor.SetScoped(context => context.WithTenant(entity.Id, entity.TenantName).WithAccount(entity.AccountId, entity.AccountName));

        // Grants Project Creator to the local Everyone entry identified by the fixed Guid. The
        // returned list of failed assignments is not inspected here.
        await _tenantPermissionService.AssignRolesAsync(new()
        {
            DirectoryUsers = [new DirectoryUserDto
            {
                Source = "local",
                Identifier = Guid.Parse("CE684F6F-5AF3-4E43-8516-1ADAD6E98FC9"),
                DisplayName = "Everyone",
                ObjectType = UserConstants.EveryoneUserObjectType,
                IdentityName = "Everyone",
                FirstName = "Everyone",
            }],
            RoleNames = ["Project Creator"]
        });
    }
}
