using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using UiPath.Bootstrapper.UI;
using UiPath.Bootstrapper.UI.BurnIntegration;
using UiPath.Bootstrapper.UI.Exceptions;
using UiPath.Common;
using Xunit;

namespace Enterprise.Tests.P219
{
    public class InstallManagerTests
    {
        /// <summary>
        /// The bootstrapper host's engine as the installer reaches it: string variables, the
        /// actions planned and the log.
        /// </summary>
        private sealed class HostEngine : IBootstrapperEngine
        {
            private const int MoreData = unchecked((int)0x800700EA);
            private const int NotFound = unchecked((int)0x80070490);

            public Dictionary<string, string> Variables { get; } = new Dictionary<string, string>();
            public List<LaunchAction> Planned { get; } = new List<LaunchAction>();

            public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue)
            {
                if (!Variables.TryGetValue(wzVariable, out var value))
                {
                    return NotFound;
                }

                if (value.Length + 1 > pcchValue)
                {
                    pcchValue = value.Length + 1;
                    return MoreData;
                }

                var chars = (value + "\0").ToCharArray();
                Marshal.Copy(chars, 0, wzValue, chars.Length);
                pcchValue = value.Length;
                return 0;
            }

            public void SetVariableString(string wzVariable, IntPtr wzValue) => Variables[wzVariable] = Marshal.PtrToStringUni(wzValue);
            public void Plan(LaunchAction action) => Planned.Add(action);
            public void Log(LogLevel level, string wzMessage) { }
            public void Detect(IntPtr hwndParent) { }
            public void CloseSplashScreen() { }
            public void Quit(int dwExitCode) { }
            public void Apply(IntPtr hwndParent) { }
            public int Elevate(IntPtr hwndParent) => 0;
            public void GetPackageCount(out int pcPackages) => pcPackages = 0;
            public int GetVariableNumeric(string wzVariable, out long pllValue) { pllValue = 0; return NotFound; }
            public int GetVariableVersion(string wzVariable, out long pqwValue) { pqwValue = 0; return NotFound; }
            public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut) => NotFound;
            public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut) => NotFound;
            public void EvaluateCondition(string wzCondition, out bool pf) => pf = false;
            public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult) => pnResult = 0;
            public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult) => pnResult = 0;
            public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash) { }
            public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath) { }
            public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword) { }
            public void SetVariableNumeric(string wzVariable, long llValue) { }
            public void SetVariableVersion(string wzVariable, long qwValue) { }
            public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout) { }
        }

        private sealed class Host : BootstrapperApplication
        {
            protected override void Run()
            {
            }
        }

        private readonly HostEngine _host = new HostEngine();
        private readonly BootstrapperApplicationData _data = new BootstrapperApplicationData(XDocument.Parse(@"
<BootstrapperApplicationData xmlns='http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData'>
  <WixBundleProperties DisplayName='Platform' Id='{11111111-2222-3333-4444-555555555555}' />
  <WixPackageProperties Package='UiPathStudio.msi' DisplayName='Studio msi' PackageSize='1024' ProductCode='{AAAA}' Version='21.4.3' />
  <WixPackageProperties Package='UiPathOrchestrator.msi' DisplayName='Server msi' PackageSize='2048' ProductCode='{BBBB}' Version='21.4.3' />
  <WixPackageProperties Package='UiPathRemoteRuntime.msi' DisplayName='Runtime msi' PackageSize='512' ProductCode='{CCCC}' Version='21.4.3' />
</BootstrapperApplicationData>"));

        private InstallManager CreateManager()
        {
            _host.Variables[InstallManager.BundleLogPathVariableName] = "/tmp/bundle.log";
            _host.Variables[InstallManager.DisplayVersionKey] = "21.4.3";
            _host.Variables[InstallManager.StudioDisplayVersionKey] = "21.4.3-studio";
            _host.Variables[InstallManager.OrchestratorDisplayVersionKey] = "21.4.3";
            _host.Variables[InstallManager.DriverDisplayVersionKey] = "21.4.3";
            var engine = (Engine)Activator.CreateInstance(typeof(Engine), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { _host }, null);
            return new InstallManager(new Host(), engine, _data);
        }

        private static RequestState PlanOf(InstallManager manager, string packageId, out Result result)
        {
            var e = new PlanPackageBeginEventArgs(packageId, RequestState.None);
            manager.OnPlanPackageBegin(null, e);
            result = e.Result;
            return e.State;
        }

        [Fact]
        public void TheManagerReadsTheBundleVariablesAndDetectsTheBundledPackages()
        {
            var manager = CreateManager();
            Assert.Equal("/tmp/bundle.log", InstallManager.BundleLogPath);
            Assert.Equal("21.4.3", manager.BundleDisplayVersion);
            Assert.Equal("21.4.3-studio", _data.Data.Packages[InstallManager.StudioPackageId].DisplayVersion);
            Assert.Equal(new Version(21, 4, 3), manager.GetPackageVersion(InstallManager.StudioPackageId));

            manager.DetectBegin(null, new DetectBeginEventArgs(false, 0));
            Assert.Equal(string.Empty, _host.Variables[InstallManager.ProductCodesToUninstallKey]);
            manager.DetectPackageComplete(null, new DetectPackageCompleteEventArgs(InstallManager.StudioPackageId, 0, PackageState.Present));
            Assert.Equal(InstalledPackageState.BundleVersionInstalled, manager.StudioState);
            Assert.Equal(InstalledPackageState.Absent, manager.OrchestratorState);
        }

        [Fact]
        public void PlanningAnInstallRequestsOnlyThatPackageAndTheVersionWriter()
        {
            var manager = CreateManager();
            manager.PlanInstall(LaunchAction.Install, InstallManager.StudioPackageId);
            Assert.Equal(LaunchAction.Install, Assert.Single(_host.Planned));

            Assert.Equal(RequestState.Present, PlanOf(manager, InstallManager.StudioPackageId, out _));
            Assert.Equal(RequestState.None, PlanOf(manager, InstallManager.OrchestratorPackageId, out _));
            Assert.Equal(RequestState.Present, PlanOf(manager, InstallManager.WriteBundleDisplayVersionPackageKey, out _));
            Assert.Equal(RequestState.None, PlanOf(manager, InstallManager.UninstallLocalizedPackagesKey, out _));
            Assert.Equal(RequestState.None, PlanOf(manager, InstallManager.UninstallBundleManuallyKey, out _));
            PlanOf(manager, "Unknown.msi", out var unknown);
            Assert.Equal(Result.Cancel, unknown);

            _data.Data.Packages[InstallManager.StudioPackageId].PackageSize = long.MaxValue;
            Assert.Throws<InsufficientDiskSpaceException>(() => PlanOf(manager, InstallManager.StudioPackageId, out _));
        }

        [Fact]
        public void PlanningAnUninstallRemovesThePackageAndItsLocalizedInstall()
        {
            var manager = CreateManager();
            var studio = _data.Data.Packages[InstallManager.StudioPackageId];
            studio.CurrentState = InstalledPackageState.LocalizedBundleVersionInstalled;
            studio.InstalledProductCode = "{S-FR}";

            manager.PlanUninstall(InstallManager.StudioPackageId);
            Assert.Equal(LaunchAction.Uninstall, Assert.Single(_host.Planned));
            Assert.Equal(RequestState.Absent, PlanOf(manager, InstallManager.StudioPackageId, out _));
            Assert.Equal(RequestState.Present, PlanOf(manager, InstallManager.UninstallLocalizedPackagesKey, out _));
            Assert.Equal(RequestState.None, PlanOf(manager, InstallManager.WriteBundleDisplayVersionPackageKey, out _));

            manager.SetUninstallVariables();
            Assert.Equal("{S-FR}", _host.Variables[InstallManager.ProductCodesToUninstallKey]);
            manager.SetVariables(new Dictionary<string, string> { ["INSTALLFOLDER"] = "/opt/studio" });
            Assert.Equal("/opt/studio", _host.Variables["INSTALLFOLDER"]);
        }

        [Fact]
        public void AnInstalledBundleIsPlacedByItsDisplayVersionAndProductCode()
        {
            var manager = CreateManager();
            Assert.Equal(InstalledPackageState.BundleVersionInstalled,
                manager.GetBundleStateByDisplayVersionCompare(manager.BundleId, new SemanticVersion("21.4.3")));
            Assert.Equal(InstalledPackageState.LocalizedBundleVersionInstalled,
                manager.GetBundleStateByDisplayVersionCompare("{99999999-2222-3333-4444-555555555555}", new SemanticVersion("21.4.3")));
            Assert.Equal(InstalledPackageState.HigherVersionInstalled,
                manager.GetBundleStateByDisplayVersionCompare(manager.BundleId, new SemanticVersion("21.10.0")));
            Assert.Equal(InstalledPackageState.LowerVersionInstalled,
                manager.GetBundleStateByDisplayVersionCompare(manager.BundleId, new SemanticVersion("20.10.7")));
        }
    }
}
