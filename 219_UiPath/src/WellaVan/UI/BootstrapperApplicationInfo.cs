using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

// The bootstrapper host loads the assembly that its BootstrapperCore.config names and starts the
// application class that this attribute names.
[assembly: BootstrapperApplication(typeof(WellaVan.UI.UiPathBA))]
