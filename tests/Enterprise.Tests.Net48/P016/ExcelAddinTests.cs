using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Office.Core;
using UiPath.Integration.OfficeExtensions;
using UiPath.Integration.OfficeExtensions.ExcelAddin;
using UiPath.Integration.OfficeExtensions.Utils;
using UiPath.Integration.OfficeExtensions.Utils.CertificateStore;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Enterprise.Tests.P016
{
    public class ExcelAddinTests : IDisposable
    {
        private const string AddinKey = @"Software\Microsoft\Office\Excel\AddIns\UiPath.Integration.ExcelAddIn";
        private const string InclusionKey = @"Software\Microsoft\VSTO\Security\Inclusion";

        private readonly string _studio = Path.Combine(Path.GetTempPath(), "p016-" + Guid.NewGuid().ToString("N"));
        private readonly FakeRegistry _registry = new FakeRegistry();
        private readonly ListLogger _log = new ListLogger();

        public ExcelAddinTests() => Directory.CreateDirectory(_studio);

        public void Dispose() => Directory.Delete(_studio, true);

        private void WriteManifest(string keyXml) => File.WriteAllText(Path.Combine(_studio, "UiPath.Integration.ExcelAddIn.vsto"),
            "<assembly><Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><KeyInfo><KeyValue>" + keyXml + "</KeyValue></KeyInfo></Signature></assembly>");

        [Fact]
        public void Registering_writes_the_addin_key_and_trusts_the_manifest_key_then_a_second_run_is_a_repair()
        {
            WriteManifest("<RSAKeyValue><Modulus>AQAB</Modulus></RSAKeyValue>");
            var service = new ExcelAppService(_log, _registry);

            Assert.Equal(AddInRegisterBehavior.Install, service.RegisterExcelAddIn(_studio, false));

            var addin = _registry.Hive("HKEY_CURRENT_USER").Find(AddinKey);
            var vsto = Path.Combine(_studio, "UiPath.Integration.ExcelAddIn.vsto");
            Assert.Equal("UiPath Integration for Excel", addin.Values["FriendlyName"]);
            Assert.Equal("UiPath Integration for Excel", addin.Values["Description"]);
            Assert.Equal(vsto + "|vstolocal", addin.Values["Manifest"]);
            Assert.Equal(3, addin.Values["LoadBehavior"]);
            var entry = Assert.Single(_registry.Hive("HKEY_CURRENT_USER").Find(InclusionKey).GetSubKeyNames());
            var inclusion = _registry.Hive("HKEY_CURRENT_USER").Find(InclusionKey + "\\" + entry);
            Assert.Equal("file:///" + vsto, inclusion.Values["Url"]);
            Assert.Contains("<Modulus>AQAB</Modulus>", (string)inclusion.Values["PublicKey"]);

            Assert.Equal(AddInRegisterBehavior.Repair, service.RegisterExcelAddIn(_studio, true));
            Assert.Single(_registry.Hive("HKEY_CURRENT_USER").Find(InclusionKey).GetSubKeyNames());
        }

        [Fact]
        public void Repair_only_leaves_a_missing_addin_alone_and_a_manifest_without_a_key_is_refused()
        {
            var service = new ExcelAppService(_log, _registry);
            Assert.Equal(AddInRegisterBehavior.Repair, service.RegisterExcelAddIn(_studio, true));
            Assert.Null(_registry.Hive("HKEY_CURRENT_USER").Find(AddinKey));

            WriteManifest("");
            var error = Assert.Throws<ExcelAddinSetupException>(() => service.RegisterExcelAddIn(_studio, false));
            Assert.Contains("RSAKeyValue", error.Message);
        }

        [Fact]
        public void Removing_deletes_the_addin_key_and_only_its_own_inclusion_entry()
        {
            var user = _registry.Hive("HKEY_CURRENT_USER");
            user.Create(AddinKey).With("Manifest", "x");
            user.Create(InclusionKey + @"\ours").With("Url", "file:///" + Path.Combine(_studio, "UiPath.Integration.ExcelAddIn.vsto"));
            user.Create(InclusionKey + @"\other").With("Url", "file:///C:/Other/Other.vsto");

            new ExcelAppService(_log, _registry).RemoveExcelAddIn(_studio);

            Assert.Null(user.Find(AddinKey));
            Assert.Equal(new[] { "other" }, user.Find(InclusionKey).GetSubKeyNames());
        }

        [Fact]
        public void The_office_runtime_is_found_under_any_of_its_keys_from_the_required_version_on()
        {
            var machine = _registry.Hive("HKEY_LOCAL_MACHINE");
            var service = new VstoService(_log, _registry);
            Assert.False(service.CheckVstoRuntime());

            machine.Create(@"SOFTWARE\Wow6432Node\Microsoft\VSTO Runtime Setup\v4").With("Version", "10.0.40820");
            Assert.False(service.CheckVstoRuntime());

            machine.Create(@"SOFTWARE\Microsoft\VSTO Runtime Setup\v4R").With("Version", "10.0.60917");
            Assert.True(service.CheckVstoRuntime());
        }

        [Fact]
        public void The_checker_finds_the_connected_addin_in_a_hidden_excel_and_closes_it()
        {
            var excel = new FakeExcel(new FakeAddIn("Other", true), new FakeAddIn("UiPath Integration for Excel", true));

            Assert.True(new ExcelAddinChecker(_log, new FakeExcelFactory(excel), _registry).StartExcelAndCheckAddInConnection());

            Assert.False(excel.Visible);
            Assert.False(excel.DisplayAlerts);
            Assert.Equal(1, excel.QuitCount);
        }

        [Fact]
        public void The_checker_fails_for_a_missing_or_disabled_addin_no_addins_no_excel_or_a_store_excel()
        {
            string Tag(FakeExcelFactory factory) => Assert.Throws<ExcelAddinSetupException>(
                () => new ExcelAddinChecker(_log, factory, _registry).StartExcelAndCheckAddInConnection()).Tag;

            var disabled = new FakeExcel(new FakeAddIn("UiPath Integration for Excel", false));
            Assert.Equal("ExcelAddIn_InstallationFailedOrAddInDisabledBySystem", Tag(new FakeExcelFactory(disabled)));
            Assert.Equal(1, disabled.QuitCount);
            Assert.Equal("ExcelAddIn_InstallationFailedOrAddInDisabledBySystem", Tag(new FakeExcelFactory(new FakeExcel(new FakeAddIn("Other", true)))));
            Assert.Equal("ExcelAddIn_ExcelNotInstalledOrInteropNotWorking", Tag(new FakeExcelFactory(null)));

            var none = new FakeExcel();
            Assert.False(new ExcelAddinChecker(_log, new FakeExcelFactory(none), _registry).StartExcelAndCheckAddInConnection());
            Assert.Equal(1, none.QuitCount);

            var programFiles = Environment.GetEnvironmentVariable("ProgramW6432");
            Environment.SetEnvironmentVariable("ProgramW6432", _studio);
            try
            {
                var store = new FakeExcel { Path = Path.Combine(_studio, "WindowsApps", "Excel") };
                Assert.Equal("ExcelAddIn_ExcelWindowsStoreDetected", Tag(new FakeExcelFactory(store)));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ProgramW6432", programFiles);
            }
        }

        [Fact]
        public void An_install_registers_trusts_the_signer_and_checks_the_addin_in_a_fresh_excel()
        {
            var services = new FakeServices();
            var response = services.Executor().Execute(new Dictionary<string, string> { ["ExcelAddin"] = "true", ["StudioPath"] = _studio });

            Assert.Equal(new ExecutionResponse("Installation successful! Please restart the Microsoft Excel application.", "Information", "ExcelAddIn_SuccessfullyInstalled"), response);
            Assert.Equal(new[] { "register " + _studio + " False", "certificate " + _studio + " UiPath.Integration.ExcelAddIn.dll", "kill", "check", "kill" }, services.Calls);

            services.Behavior = AddInRegisterBehavior.Repair;
            Assert.Equal("ExcelAddIn_SuccessfullyRepaired", services.Executor().Execute(new Dictionary<string, string> { ["StudioPath"] = _studio }).Tag);
        }

        [Fact]
        public void Remove_and_repair_only_skip_the_excel_check()
        {
            var services = new FakeServices { Runtime = false };
            var removed = services.Executor().Execute(new Dictionary<string, string> { ["StudioPath"] = _studio, ["Remove"] = "True", ["RepairOnly"] = "true" });
            Assert.Equal("ExcelAddIn_SuccesfullyRemoved", removed.Tag);
            Assert.Equal(new[] { "remove " + _studio }, services.Calls);

            services.Calls.Clear();
            var repaired = services.Executor().Execute(new Dictionary<string, string> { ["StudioPath"] = _studio, ["RepairOnly"] = "true" });
            Assert.Equal("ExcelAddIn_SuccessfullyRepaired", repaired.Tag);
            Assert.Equal(new[] { "register " + _studio + " True", "certificate " + _studio + " UiPath.Integration.ExcelAddIn.dll" }, services.Calls);
        }

        [Fact]
        public void Setup_failures_come_back_as_error_responses_with_their_tags()
        {
            var args = new Dictionary<string, string> { ["StudioPath"] = _studio };
            ExecutionResponse Run(FakeServices services, Dictionary<string, string> parameters = null) => services.Executor().Execute(parameters ?? args);

            Assert.Equal(new ExecutionResponse("Studio installation path is null or empty", "Error", "ExcelAddIn_StudioPathException"),
                Run(new FakeServices(), new Dictionary<string, string> { ["StudioPath"] = "" }));
            Assert.Equal("ExcelAddIn_RuntimeMissingException", Run(new FakeServices { Runtime = false }).Tag);
            Assert.Equal("ExcelAddIn_TrustedCertificateInstallException", Run(new FakeServices { CertificateError = new InvalidOperationException("store") }).Tag);

            var checkFails = new FakeServices { CheckError = new ExcelAddinSetupException("disabled") { Tag = "T" } };
            Assert.Equal(new ExecutionResponse("disabled", "Error", "T"), Run(checkFails));
            Assert.Equal(2, checkFails.Calls.Count(c => c == "kill"));

            Assert.Equal(new ExecutionResponse("boom", "Error"), Run(new FakeServices { CheckError = new InvalidOperationException("boom") }));
            Assert.Throws<FormatException>(() => Run(new FakeServices(), new Dictionary<string, string> { ["StudioPath"] = _studio, ["RepairOnly"] = "yes" }));
        }

        [Fact]
        public void The_signer_of_the_addin_dll_is_added_to_the_trusted_store()
        {
            var dll = Path.Combine(_studio, "UiPath.Integration.ExcelAddIn.dll");
            File.WriteAllBytes(dll, Convert.FromBase64String(SignedDll));
            var store = new FakeStore();

            new CertificateHelper(_log, store).ImportSigningCertificate(_studio, "UiPath.Integration.ExcelAddIn.dll");

            Assert.Equal(X509Certificate.CreateFromSignedFile(dll).GetCertHashString(), store.Added);
        }

        // A tiny library signed (Authenticode) with a self-signed test certificate.
        private const string SignedDll = "TVqQAAMAAAAEAAAA//8AALgAAAAAAAAAQAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAgAAAAA4fug4AtAnNIbgBTM0hVGhpcyBwcm9ncmFtIGNhbm5vdCBiZSBydW4gaW4gRE9TIG1vZGUuDQ0KJAAAAAAAAABQRQAATAEDAAAAAAAAAAAAAAAAAOAAAiELAQgAAAQAAAAGAAAAAAAAjiIAAAAgAAAAQAAAAABAAAAgAAAAAgAABAAAAAAAAAAEAAAAAAAAAACAAAAAAgAAFbMAAAMAQIUAABAAABAAAAAAEAAAEAAAAAAAABAAAAAAAAAAAAAAAEAiAABLAAAAAEAAAMgCAAAAAAAAAAAAAAAMAAAYBAAAAGAAAAwAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAIAAACAAAAAAAAAAAAAAACCAAAEgAAAAAAAAAAAAAAC50ZXh0AAAAlAIAAAAgAAAABAAAAAIAAAAAAAAAAAAAAAAAACAAAGAucnNyYwAAAMgCAAAAQAAAAAQAAAAGAAAAAAAAAAAAAAAAAABAAABALnJlbG9jAAAMAAAAAGAAAAACAAAACgAAAAAAAAAAAAAAAAAAQAAAQgAAAAAAAAAAAAAAAAAAAABwIgAAAAAAAEgAAAACAAUAWCAAANwBAAABAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAB4CKAEAAAoqQlNKQgEAAQAAAAAADAAAAHY0LjAuMzAzMTkAAAAABQBsAAAAuAAAACN+AAAkAQAAcAAAACNTdHJpbmdzAAAAAJQBAAAIAAAAI1VTAJwBAAAQAAAAI0dVSUQAAACsAQAAMAAAACNCbG9iAAAAAAAAAAIAABBHFAAACQAAAAD6ATMAFgAAAQAAAAIAAAACAAAAAQAAAAIAAAABAAAAAQAAAAEAAAAAAGkAAQAAAAAABgAMABMABgAiAEAAAAAAAAEAAAAAAAEAAQABABAACgAAAAUAAQABAFAgAAAAAIYYGgABAAEACQAaAAEAEQAaAAEALgATAAUABIAAAAAAAAAAAAAAAAAAAAAAIAAAAAQAAAAAAAAAAAAAACQAYAAAAAAAAAAAAAA8TW9kdWxlPgBBAE9iamVjdABTeXN0ZW0ALmN0b3IAdQBSdW50aW1lQ29tcGF0aWJpbGl0eUF0dHJpYnV0ZQBTeXN0ZW0uUnVudGltZS5Db21waWxlclNlcnZpY2VzAG1zY29ybGliAHUuZGxsAAAAAyAAAAAAAJ+A7ZpJfEBJv8BKw2ZYr5MAAyAAAR4BAAEAVAIWV3JhcE5vbkV4Y2VwdGlvblRocm93cwEIt3pcVhk04IkAAAAAAAAAAAAAAAAAAABoIgAAAAAAAAAAAAB+IgAAACAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAcCIAAAAAAAAAAF9Db3JEbGxNYWluAG1zY29yZWUuZGxsAAAAAAD/JQAgQAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAABABAAAAAYAACAAAAAAAAAAAAAAAAAAAABAAEAAAAwAACAAAAAAAAAAAAAAAAAAAABAAAAAABIAAAAWEAAAHACAAAAAAAAAAAAAHACNAAAAFYAUwBfAFYARQBSAFMASQBPAE4AXwBJAE4ARgBPAAAAAAC9BO/+AAABAAAAAAAAAAAAAAAAAAAAAAA/AAAAAAAAAAQAAAACAAAAAAAAAAAAAAAAAAAARAAAAAEAVgBhAHIARgBpAGwAZQBJAG4AZgBvAAAAAAAkAAQAAABUAHIAYQBuAHMAbABhAHQAaQBvAG4AAAAAAH8AsATQAQAAAQBTAHQAcgBpAG4AZwBGAGkAbABlAEkAbgBmAG8AAACsAQAAAQAwADAANwBmADAANABiADAAAAAcAAIAAQBDAG8AbQBtAGUAbgB0AHMAAAAgAAAAJAACAAEAQwBvAG0AcABhAG4AeQBOAGEAbQBlAAAAAAAgAAAALAACAAEARgBpAGwAZQBEAGUAcwBjAHIAaQBwAHQAaQBvAG4AAAAAACAAAAAwAAgAAQBGAGkAbABlAFYAZQByAHMAaQBvAG4AAAAAADAALgAwAC4AMAAuADAAAAAkAAIAAQBJAG4AdABlAHIAbgBhAGwATgBhAG0AZQAAAHUAAAAoAAIAAQBMAGUAZwBhAGwAQwBvAHAAeQByAGkAZwBoAHQAAAAgAAAALAACAAEATABlAGcAYQBsAFQAcgBhAGQAZQBtAGEAcgBrAHMAAAAAACAAAAA0AAYAAQBPAHIAaQBnAGkAbgBhAGwARgBpAGwAZQBuAGEAbQBlAAAAdQAuAGQAbABsAAAAJAACAAEAUAByAG8AZAB1AGMAdABOAGEAbQBlAAAAAAAgAAAAKAACAAEAUAByAG8AZAB1AGMAdABWAGUAcgBzAGkAbwBuAAAAIAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAgAAAMAAAAkDIAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAGAQAAAACAgAwggQGBgkqhkiG9w0BBwKgggP3MIID8wIBATEPMA0GCWCGSAFlAwQCAQUAMHkGCisGAQQBgjcCAQSgazBpMDQGCisGAQQBgjcCAQ8wJgMCB4CgIKIegBwAPAA8ADwATwBiAHMAbwBsAGUAdABlAD4APgA+MDEwDQYJYIZIAWUDBAIBBQAEIEICwRPFj0v6xv4sm4GZULqSjrNyuZL5zfPUKTssxa8+oIICADCCAfwwggFloAMCAQICFBPDnEo84mBYEAoqEk4Pn3jahXSlMA0GCSqGSIb3DQEBCwUAMA8xDTALBgNVBAMMBFAwMTYwIBcNMjYxMjE1MDIxMzI5WhgPMjEyNjExMjEwMjEzMjlaMA8xDTALBgNVBAMMBFAwMTYwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAMrhe+gkEJlNExm9EmMPHHf6nN81gym9GwC2iKOmN6lvt2dyrVWhfQyUARo4wTgROed6LcOXIYQGAq8/8JtBgmAGJu8QSaVyjKC27bQ9z807B9JQ8CjnZx/GSVmKb6F2XNLiFTaGq8ToazfeeXY3njLd3jkew06yvqknAngL8aChAgMBAAGjUzBRMB0GA1UdDgQWBBSVDJfoMJu3z1lLpkE96EoNYRhCyzAfBgNVHSMEGDAWgBSVDJfoMJu3z1lLpkE96EoNYRhCyzAPBgNVHRMBAf8EBTADAQH/MA0GCSqGSIb3DQEBCwUAA4GBAKFCundF2Na3+ksXkTWCcHnvd/VhVjEmr0A8TAavfxqlurdr6BzmOOfINODraqA7vEKku/0bAMhoex2lffbLIZp7yelvSo047CzCTVNdugDSyg01yzN74AJdjOzorvRC/Xe7zbQN5mWTmsUt1K71O2g2bj7DueHE0JKXGt35ESE+MYIBXDCCAVgCAQEwJzAPMQ0wCwYDVQQDDARQMDE2AhQTw5xKPOJgWBAKKhJOD5942oV0pTANBglghkgBZQMEAgEFAKCBiDAZBgkqhkiG9w0BCQMxDAYKKwYBBAGCNwIBBDAcBgkqhkiG9w0BCQUxDxcNMjYxMjE1MDIxMzI5WjAcBgorBgEEAYI3AgELMQ4wDAYKKwYBBAGCNwIBFTAvBgkqhkiG9w0BCQQxIgQgNBcVC7BBqH6kqymVXggP/AIZ22eogroC+ScJ1I1NKkwwDQYJKoZIhvcNAQEBBQAEgYCAjp6nkoJOw11FfxI5u3WNdB+wKF0ywQKtnevbfeCF5ptIphVr0q2u4dbXjaZHMpmMGwfACFgiHhf8h4sagge65GiYXVcPX98WFEQz8/ldntmHRwIXUMCoWzro3VDqR+n9xpc2KmQVrIpx3V8o2XhL0D94LgbXh88XqKRufcd5lgAAAAAAAA==";

        private sealed class FakeStore : IX509Store
        {
            public string Added { get; private set; }
            public void Initialize(string storeName, StoreLocation storeLocation) { }
            public void Open(OpenFlags flags) { }
            public void Add(X509Certificate2 certificate2) => Added = certificate2.Thumbprint;
            public void Close() { }
            public void Dispose() { }
        }

        private sealed class FakeServices : IExcelAppService, IVstoService, ICertificateHelper, IExcelAddinChecker
        {
            public List<string> Calls { get; } = new List<string>();
            public bool Runtime { get; set; } = true;
            public AddInRegisterBehavior Behavior { get; set; } = AddInRegisterBehavior.Install;
            public Exception CertificateError { get; set; }
            public Exception CheckError { get; set; }

            public ExcelAddinExecutor Executor() => new ExcelAddinExecutor(this, this, new ListLogger(), this, this);

            public bool IsExcelnstalled() => true;

            public AddInRegisterBehavior RegisterExcelAddIn(string studioPath, bool isRepairOnly, bool addToInclusionList = true)
            {
                Calls.Add("register " + studioPath + " " + isRepairOnly);
                return Behavior;
            }

            public void RemoveExcelAddIn(string studioPath) => Calls.Add("remove " + studioPath);
            public void KillExcelProcesses() => Calls.Add("kill");
            public void RemoveAddInFromInclusionList(string studioPath) => Calls.Add("exclude " + studioPath);
            public bool CheckVstoRuntime() => Runtime;

            public void ImportSigningCertificate(string targetPath, string fileName)
            {
                Calls.Add("certificate " + targetPath + " " + fileName);
                if (CertificateError != null) throw CertificateError;
            }

            public bool StartExcelAndCheckAddInConnection()
            {
                Calls.Add("check");
                if (CheckError != null) throw CheckError;
                return true;
            }
        }

        private sealed class FakeExcelFactory : IExcelApplicationFactory
        {
            private readonly FakeExcel _excel;
            public FakeExcelFactory(FakeExcel excel) => _excel = excel;
            public Excel.Application Create() => _excel?.Application ?? throw new InvalidOperationException("no COM class");
        }

        // Excel's application through a mock: the checker reads the version, path and add-ins, hides
        // Excel and quits it.
        private sealed class FakeExcel : COMAddIns
        {
            private readonly List<COMAddIn> _addIns;
            private readonly Moq.Mock<Excel.Application> _excel = new Moq.Mock<Excel.Application>();

            public FakeExcel(params COMAddIn[] addIns)
            {
                _addIns = addIns.ToList();
                _excel.Setup(e => e.Version).Returns("16.0");
                _excel.Setup(e => e.Path).Returns(() => Path);
                _excel.SetupProperty(e => e.DisplayAlerts, true);
                _excel.SetupProperty(e => e.Visible, true);
                _excel.Setup(e => e.COMAddIns).Returns(this);
                _excel.Setup(e => e.Quit()).Callback(() => QuitCount++);
            }

            public Excel.Application Application => _excel.Object;
            public int QuitCount { get; private set; }
            public string Path { get; set; } = "/opt/office";
            public bool DisplayAlerts => _excel.Object.DisplayAlerts;
            public bool Visible => _excel.Object.Visible;
            public COMAddIn Item(object Index) => _addIns[(int)Index - 1];
            public int Count => _addIns.Count;
            public IEnumerator GetEnumerator() => _addIns.GetEnumerator();
        }

        private sealed class FakeAddIn : COMAddIn
        {
            public FakeAddIn(string description, bool connect)
            {
                Description = description;
                Connect = connect;
            }

            public string Description { get; set; }
            public bool Connect { get; set; }
            public dynamic Object { get; set; }
        }
    }
}
