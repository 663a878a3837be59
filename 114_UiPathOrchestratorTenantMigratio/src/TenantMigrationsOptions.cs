/*
 * Holds one boolean setting, ModuleEnabled, which is false until set.
 */
namespace UiPath.Orchestrator.TenantMigrations;

public class TenantMigrationsOptions
{
    public bool ModuleEnabled { get; set; }
}
