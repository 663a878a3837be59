using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Enterprise.Tests.P016
{
    /// <summary>
    /// Starts the program as its README says. Under Mono the registry is Mono's file registry: the
    /// user's under HOME, the machine's in the folder that MONO_REGISTRY_PATH names; each run gets its
    /// own, and its own LOCALAPPDATA for the logs. No Excel can start here.
    /// </summary>
    [CollectionDefinition(nameof(ProgramTests), DisableParallelization = true)]
    [Collection(nameof(ProgramTests))]
    public class ProgramTests : IDisposable
    {
        private static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UiPath.Integration.OfficeExtensions.exe");

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "p016-" + Guid.NewGuid().ToString("N"));

        public ProgramTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "logs", "UiPath", "Logs"));
            Directory.CreateDirectory(Path.Combine(_dir, "studio"));
        }

        public void Dispose() => Directory.Delete(_dir, true);

        private string Studio => Path.Combine(_dir, "studio");

        private string AddinKeyFolder => Path.Combine(_dir, "home", ".mono", "registry", "CurrentUser", "software", "microsoft", "office", "excel", "addins", "uipath.integration.exceladdin");

        private string Run(string args) => MonoExit.Twice(() =>
        {
            var mono = Type.GetType("Mono.Runtime") != null;
            var start = new ProcessStartInfo(mono ? "mono" : Exe, (mono ? "\"" + Exe + "\" " : "") + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            start.EnvironmentVariables["HOME"] = Path.Combine(_dir, "home");
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(_dir, "registry");
            start.EnvironmentVariables["LOCALAPPDATA"] = Path.Combine(_dir, "logs");
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                MonoExit.Exited(process, 20000);
                Assert.Equal(0, process.ExitCode);
                return output.Result.Trim();
            }
        });

        [Fact]
        public void Without_a_run_type_the_program_prints_one_error_message()
        {
            Assert.Equal("{\"messages\":[{\"buttons\":\"OK\",\"icon\":\"Error\",\"id\":\"1\",\"text\":\"Missing execution type please use -ExcelAddin or -RepairOfficeInterop]\",\"translationtag\":null}],\"retry\":false}",
                Run("-StudioPath x"));
        }

        [Fact]
        public void The_addin_install_registers_the_addin_and_then_reports_that_excel_cannot_be_started_and_remove_takes_it_away()
        {
            File.WriteAllText(Path.Combine(Studio, "UiPath.Integration.ExcelAddIn.vsto"),
                "<assembly><RSAKeyValue xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><Modulus>AQAB</Modulus></RSAKeyValue></assembly>");
            File.WriteAllText(Path.Combine(Studio, "UiPath.Integration.ExcelAddIn.dll"), "unsigned");
            var runtimeKey = Path.Combine(_dir, "registry", "LocalMachine", "software", "microsoft", "vsto runtime setup", "v4r");
            Directory.CreateDirectory(runtimeKey);
            File.WriteAllText(Path.Combine(runtimeKey, "values.xml"), "<values><value name=\"Version\" type=\"string\">10.0.60917</value></values>");

            var installed = Run($"-ExcelAddin -StudioPath \"{Studio}\"");

            Assert.Contains("\"translationtag\":\"ExcelAddIn_ExcelNotInstalledOrInteropNotWorking\"", installed);
            Assert.Contains("UiPath.Integration.ExcelAddIn.vsto|vstolocal", File.ReadAllText(Path.Combine(AddinKeyFolder, "values.xml")));
            Assert.Contains("SignerCertificate not found. Skipping import",
                File.ReadAllText(Directory.GetFiles(Path.Combine(_dir, "logs", "UiPath", "Logs"), "*_ExcelAddIn_Install.log")[0]));

            Assert.Contains("\"icon\":\"Information\",\"id\":\"1\",\"text\":\"UiPath Excel AddIn successfully removed\",\"translationtag\":\"ExcelAddIn_SuccesfullyRemoved\"",
                Run($"-ExcelAddin -StudioPath \"{Studio}\" -Remove true"));
            Assert.False(Directory.Exists(AddinKeyFolder));
        }
    }
}
