using System;
using System.IO;
using System.Net;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Win32;
using UiPath.Bootstrapper.UI;
using UiPath.Bootstrapper.UI.BurnIntegration;
using UiPath.Bootstrapper.UI.Extensions;
using UiPath.Bootstrapper.UI.Localization;
using UiPath.Bootstrapper.UI.Validations;
using Xunit;

namespace Enterprise.Tests.P219
{
    public class InstallerLogicTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "p219-" + Guid.NewGuid().ToString("N"));

        public InstallerLogicTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        private static BootstrapperApplicationData BundleData() => new BootstrapperApplicationData(XDocument.Parse(@"
<BootstrapperApplicationData xmlns='http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData'>
  <WixBundleProperties DisplayName='Platform' Id='{11111111-2222-3333-4444-555555555555}' />
  <WixPackageProperties Package='UiPathStudio.msi' DisplayName='Studio msi' PackageSize='1024' ProductCode='{AAAA}' UpgradeCode='{UP-S}' Version='21.4.3' />
  <WixPackageProperties Package='UiPathOrchestrator.msi' DisplayName='Server msi' PackageSize='2048' ProductCode='{BBBB}' UpgradeCode='{UP-O}' Version='21.4.3' />
  <WixPackageProperties Package='UiPathRemoteRuntime.msi' DisplayName='Runtime msi' PackageSize='512' ProductCode='{CCCC}' UpgradeCode='{UP-R}' Version='21.4.3' />
  <WixPackageProperties Package='Extra.msi' DisplayName='Extra msi' />
</BootstrapperApplicationData>"));

        [Fact]
        public void BundleData_ReadsTheChainAndForgetsWhatDetectionFound()
        {
            var data = BundleData().Data;
            Assert.Equal("{11111111-2222-3333-4444-555555555555}", data.Id);
            Assert.Equal(4, data.Packages.Count);
            var studio = data.Packages[InstallManager.StudioPackageId];
            Assert.Equal(1024, studio.PackageSize);
            Assert.Equal("{UP-S}", studio.UpgradeCode);
            Assert.Equal(InstallManager.StudioPackageDisplayName, studio.DisplayTitle);
            Assert.Equal("Extra msi", data.Packages["Extra.msi"].DisplayTitle);

            studio.CurrentState = InstalledPackageState.LowerVersionInstalled;
            studio.InstalledProductCode = "{OLD}";
            data.InstalledProductCode = Guid.NewGuid();
            data.ResetInstalledProducts();
            Assert.Equal(InstalledPackageState.Absent, studio.CurrentState);
            Assert.Null(studio.InstalledProductCode);
            Assert.Equal(Guid.Empty, data.InstalledProductCode);
            Assert.NotEqual(data.InstalledProductCode, BootstrapperApplicationData.Bundle.PlatformProductCode_19_10_1);
        }

        [Fact]
        public void Operation_PassesOnTheLocalizedInstallsOfItsPackagesOnlyForAnUninstall()
        {
            var data = BundleData().Data;
            data.Packages[InstallManager.StudioPackageId].CurrentState = InstalledPackageState.LocalizedBundleVersionInstalled;
            data.Packages[InstallManager.StudioPackageId].InstalledProductCode = "{S-FR}";
            data.Packages[InstallManager.DriverPackageId].CurrentState = InstalledPackageState.LocalizedBundleVersionInstalled;
            data.Packages[InstallManager.DriverPackageId].InstalledProductCode = "{R-FR}";

            var all = Operation.CreateForAll(data, LaunchAction.Uninstall);
            Assert.Equal("{S-FR} {R-FR}", all.InstalledLocalizedCodes);
            Assert.Equal("Studio msi, Runtime msi", all.GetDisplayNamesOfCurrentProducts());

            Assert.Equal("{S-FR}", Operation.CreatePackageOperation(data, LaunchAction.Uninstall, InstallManager.StudioPackageId).InstalledLocalizedCodes);
            Assert.Equal(string.Empty, Operation.CreatePackageOperation(data, LaunchAction.Uninstall, InstallManager.OrchestratorPackageId).InstalledLocalizedCodes);
            Assert.Equal(string.Empty, Operation.CreateForAll(data, LaunchAction.Install).InstalledLocalizedCodes);
            Assert.Equal(string.Empty, Operation.CreateForNone(data, LaunchAction.Uninstall).GetDisplayNamesOfCurrentProducts());
        }

        [Fact]
        public void OrchestratorConfiguration_ReadsTheInstalledSitesSettings()
        {
            Assert.False(new OrchestratorConfiguration(_folder).IsAnyExternalProviderEnabled());
            Assert.True(new OrchestratorConfiguration(_folder).UseFileSystemStorage);

            File.WriteAllText(Path.Combine(_folder, "web.config"), @"<configuration>
  <appSettings>
    <add key='NuGet.Packages.Path' value='D:\Feeds\Packages' />
    <add key='Storage.Type' value='FileSystem' />
    <add key='Storage.Location' value='RootPath=.\Storage' />
    <add key='ExternalAuth.Google.Enabled' value='false' />
    <add key='ExternalAuth.System.OpenIdConnect.Enabled' value='true' />
  </appSettings>
  <system.webServer><aspNetCore processPath='dotnet' /></system.webServer>
</configuration>");
            var configuration = new OrchestratorConfiguration(_folder);
            Assert.True(configuration.InstalledVersionIsAspNetCore);
            Assert.True(configuration.UseLegacyNugetStorage);
            Assert.False(configuration.IsDefaultNugetPackagesPath);
            Assert.True(configuration.UseFileSystemStorage);
            Assert.True(configuration.IsFileSystemStorageLocationDefault);
            Assert.True(configuration.IsAnyExternalProviderEnabled());
        }

        [Fact]
        public void Prerequisites_ReportWhatTheMachineLacks()
        {
            Assert.True(Prerequisites.ConfigLacksEncryptedSections(_folder, "Server", out var none));
            Assert.Equal(string.Empty, none);
            File.WriteAllText(Path.Combine(_folder, "web.config"), "<configuration><connectionStrings configProtectionProvider='DataProtectionConfigurationProvider' /></configuration>");
            Assert.False(Prerequisites.ConfigLacksEncryptedSections(_folder, "Server", out var encrypted));
            Assert.Equal(string.Format(Resources.ConfigFileHasEncryptedSections, "Server"), encrypted);

            var keyName = @"Software\p219-" + Guid.NewGuid().ToString("N");
            var previous = Prerequisites.MachineRoot;
            try
            {
                using (var root = Registry.CurrentUser.CreateSubKey(keyName))
                {
                    Prerequisites.MachineRoot = () => Registry.CurrentUser.OpenSubKey(keyName);
                    Assert.False(Prerequisites.IsMinimumIisVersionInstalled("Server", out var noIis));
                    Assert.Equal(string.Format(Resources.MinimumIisVersionNotFound, "Server", Prerequisites.MinimumIisVersion), noIis);

                    using (var iis = root.CreateSubKey(@"SOFTWARE\Microsoft\InetStp"))
                    {
                        iis.SetValue("MajorVersion", 10, RegistryValueKind.DWord);
                        iis.SetValue("MinorVersion", 0, RegistryValueKind.DWord);
                    }

                    using (var components = root.CreateSubKey(@"SOFTWARE\Microsoft\InetStp\Components"))
                    {
                        foreach (var component in Prerequisites.RequiredIisComponents)
                        {
                            components.SetValue(component, component == "WebSockets" ? 0 : 1, RegistryValueKind.DWord);
                        }
                    }

                    using (var framework = root.CreateSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
                    {
                        framework.SetValue("Release", 528040, RegistryValueKind.DWord);
                    }

                    Assert.True(Prerequisites.IsMinimumIisVersionInstalled("Server", out _));
                    Assert.True(Prerequisites.IsDotNetFrameworkInstalled("Server", out _));
                    Assert.False(Prerequisites.IsUrlRewriteInstalled("Server", out var noRewrite));
                    Assert.Equal(string.Format(Resources.IisUrlRewriteNotFound, "Server"), noRewrite);
                    Assert.False(Prerequisites.AreWindowsFeaturesInstalled("Server", out var features));
                    Assert.Equal(string.Format(Resources.WindowsFeaturesToBeInstalled, "Server", "WebSockets"), features);
                    Assert.False(Prerequisites.IsIISCoreModuleInstalled("Server", out var noModule));
                    Assert.False(string.IsNullOrEmpty(noModule));
                }
            }
            finally
            {
                Prerequisites.MachineRoot = previous;
                Registry.CurrentUser.DeleteSubKeyTree(keyName, false);
            }
        }

        [Fact]
        public void IdentityEndpointCheck_TellsAMissingHostingModuleFromOtherFailures()
        {
            Uri asked = null;
            var validator = new IdentityEndpointAccessValidator(null);
            validator.GetStatusCode = uri => { asked = uri; return HttpStatusCode.OK; };
            Assert.Equal(EndpointConnectionResult.Ok, validator.IsIdentityEndpointConnectionAvailable("https://server.example.com/"));
            Assert.Equal("https://server.example.com/identity/.well-known/openid-configuration", asked.AbsoluteUri);

            validator.GetStatusCode = _ => HttpStatusCode.InternalServerError;
            Assert.Equal(EndpointConnectionResult.AspNetCoreModuleNotInstalled, validator.IsIdentityEndpointConnectionAvailable("https://server.example.com"));

            validator.GetStatusCode = _ => HttpStatusCode.NotFound;
            Assert.Equal(EndpointConnectionResult.NotOk, validator.IsIdentityEndpointConnectionAvailable("https://server.example.com"));

            validator.GetStatusCode = _ => throw new WebException("unreachable");
            Assert.Equal(EndpointConnectionResult.NotOk, validator.IsIdentityEndpointConnectionAvailable("https://server.example.com"));
        }
    }
}
