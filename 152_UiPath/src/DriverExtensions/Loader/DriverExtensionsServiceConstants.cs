/*
 * Holds the settings passed to the library. AdapterExtensions.ToDriverExtensionsConstants sets all
 * three from the loader configuration.
 */
namespace UiPath.DriverExtensions.Loader;

internal class DriverExtensionsServiceConstants : IDriverExtensionsConstants
{
    public bool EnableUiPathCommonDeployment { get; set; } = false;

    public string UiPathCommonDirectory { get; set; } = "";

    public string InstallerName { get; set; } = "";
}
