/*
 * Seeds the Default tenant's starting data by running a fixed sequence of creators on one shared
 * context, each given the tenant id and, for most of them, a modern-roles flag; tenants with any
 * other name are left untouched.
 */
using System;
using EntityFramework.DynamicFilters;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.SeedData
{
    public class InitialTenantDbBuilder
    {
        private readonly UiPathDbContext _context;
        private readonly global::Abp.MultiTenancy.AbpTenantBase _tenant;
        private readonly global::UiPath.Orchestrator.Configuration.ISettingsProvider _settingsProvider;
        private readonly InitialSeedArguments _seedArguments;

        public InitialTenantDbBuilder(UiPathDbContext context, InitialSeedArguments seedArguments, global::Abp.MultiTenancy.AbpTenantBase tenant, global::UiPath.Orchestrator.Configuration.ISettingsProvider settingsProvider)
        {
            _context = context;
            _tenant = tenant;
            _settingsProvider = settingsProvider;
            _seedArguments = seedArguments;
        }

        public void Create()
        {
            // The name comparison ignores case, so default or DEFAULT also qualify.
            if (string.Equals(_tenant.TenancyName, "Default", StringComparison.InvariantCultureIgnoreCase))
            {
                // Turns off the context's dynamic filters so the creators' existence lookups see
                // every row, not just the rows those filters would pass.
                _context.DisableAllFilters();
                var tenantId = _tenant.Id;

                // Modern roles are used exactly when classic folders are not enabled for this
                // tenant; the same flag goes to each later creator that takes it, so they agree on
                // which role model applies.
                bool modernRoles = !new SeedHelper(_context,_settingsProvider).ClassicFoldersEnabled(tenantId);

                // Runs before the organization unit creator because that step needs the admin user
                // id returned here.
                var adminUserId = new TenantRoleAndUserBuilder(_context, _seedArguments, _settingsProvider, tenantId, _tenant.TenancyName, modernRoles).Create();

                new RolesCreator(_context, tenantId, modernRoles, true).CreateDefaultRoles();

                new DefaultOrganizationUnitCreator(_context, tenantId, adminUserId, modernRoles).Create();

                new TenantFeedsCreator(_context, _settingsProvider, tenantId).Create();

                new MachineTemplateCreator(_context, tenantId).Create();

                new DefaultSettingsCreator(_context, _settingsProvider).CreateTenantSettings(tenantId, modernRoles);
            }
        }
    }
}
