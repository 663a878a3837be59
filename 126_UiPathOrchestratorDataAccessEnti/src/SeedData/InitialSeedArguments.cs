namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.SeedData
{
    /// <summary>
    /// The admin passwords that the first seed of a database gives the host and default tenant
    /// admins, and whether each must be changed at first login.
    /// </summary>
    public class InitialSeedArguments
    {
        public string HostAdminPassword { get; set; }

        public bool IsHostPassOneTime { get; set; }

        public string DefaultTenantAdminPassword { get; set; }

        public bool IsDefaultTenantPassOneTime { get; set; }
    }
}
