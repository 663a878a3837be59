/*
 * Element names an appSettings child may use, matched case-insensitively.
 */
namespace UiPath.Migrators.WebConfigMigrator
{
	public enum ConfigurationAction {
		Add = 0,
		Remove = 1,
		Clear = 2
	}
}
