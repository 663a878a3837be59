using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UiPath.Integration.OfficeExtensions.OfficeRepair;
using UiPath.Integration.OfficeExtensions.OfficeRepair.OfficeRepairActions;
using UiPath.Integration.OfficeExtensions.Properties;
using UiPath.Integration.OfficeExtensions.Utils;
using Xunit;

namespace Enterprise.Tests.P016
{
    /// <summary>
    /// The repair window is WPF, which doesn't run here; what it runs is plain logic: the detection of
    /// the Office programs, the repair plan and .reg script of each program, and applying the script.
    /// </summary>
    public class OfficeRepairTests
    {
        private const string ExcelTypeLib = @"TypeLib\{00020813-0000-0000-C000-000000000046}";
        private const string OfficeTypeLib = @"TypeLib\{2DF8D04C-5BFA-101B-BDE5-00AA0044DE52}";

        private readonly FakeRegistry _registry = new FakeRegistry();
        private readonly ListLogger _console = new ListLogger();

        private sealed class Bitness : IEnvironmentBitnessService
        {
            public bool Is64Bit { get; set; }
        }

        private FakeKey Classes => _registry.Hive("HKEY_CLASSES_ROOT");

        [Fact]
        public void The_excel_script_keeps_only_the_installed_version_and_bitness_and_points_it_at_the_program()
        {
            Classes.Create(ExcelTypeLib + @"\1.7\0\Win32");
            Classes.Create(ExcelTypeLib + @"\1.9\0\Win32");
            Classes.Create(@"WOW6432Node\" + ExcelTypeLib + @"\1.9");
            var info = new OfficeAppInfo(OfficeAppType.Excel) { Version = OfficeVersion.Office2016_2019_365, Bitness = OfficeBitness.x64, InstallPath = @"C:\Office\EXCEL.EXE" };

            var script = new ExcelInteropRepair(info, _console, _registry, new Bitness { Is64Bit = true }).GenerateScript(out var affectedKeys);

            const string root = @"HKEY_CLASSES_ROOT\" + ExcelTypeLib;
            const string wow = @"HKEY_CLASSES_ROOT\WOW6432Node\" + ExcelTypeLib;
            Assert.Equal(string.Join(Environment.NewLine,
                "Windows Registry Editor Version 5.00", "",
                "[-" + root + @"\1.7]", "",
                "[-" + root + @"\1.9\0\Win32]", "",
                "[" + root + @"\1.9\0\Win64]", @"@=""C:\\Office\\EXCEL.EXE""", "",
                "[" + wow + @"\1.9\0\Win64]", @"@=""C:\\Office\\EXCEL.EXE""", "", ""), script);
            Assert.Equal(new[] { root, wow + @"\1.9\0" }, affectedKeys.GetPathsToBackup().OrderBy(k => k.Length));
            Assert.Contains(_console.Lines, l => l.Contains("6 action(s) written"));
        }

        [Fact]
        public void Before_office_2016_an_empty_office_2_8_type_library_is_removed_and_a_used_one_is_kept_with_a_warning()
        {
            Classes.Create(ExcelTypeLib + @"\1.8\0\Win32");
            Classes.Create(OfficeTypeLib + @"\2.8");
            var info = new OfficeAppInfo(OfficeAppType.Excel) { Version = OfficeVersion.Office2013, Bitness = OfficeBitness.x86, InstallPath = "excel" };
            var repair = new ExcelInteropRepair(info, _console, _registry, new Bitness());

            Assert.Contains(@"[-HKEY_CLASSES_ROOT\" + OfficeTypeLib + @"\2.8]", repair.GenerateScript());

            Classes.Create(OfficeTypeLib + @"\2.8\0");
            Assert.DoesNotContain("2.8", repair.GenerateScript());
            Assert.Contains(_console.Lines, l => l.Contains(string.Format(Resources.ExcelRepair_Skype2016InstalledWarning, OfficeVersion.Office2013)));
        }

        [Fact]
        public void Repairs_fail_without_the_type_library_registration_and_for_an_unknown_version()
        {
            var excel = new OfficeAppInfo(OfficeAppType.Excel) { Version = OfficeVersion.Office2016_2019_365 };
            var error = Assert.Throws<RepairActionException>(() => new ExcelInteropRepair(excel, _console, _registry, new Bitness()).GenerateScript());
            Assert.Equal(string.Format(Resources.InteropRepair_CannotFindTypeLibKeyTemplate, OfficeAppType.Excel), error.Message);

            var word = new OfficeAppInfo(OfficeAppType.Word);
            Assert.Throws<RepairActionException>(() => new WordInteropRepair(word, _console, _registry, new Bitness()).GenerateScript());

            Classes.Create(ExcelTypeLib + @"\1.4");
            Assert.Throws<NotSupportedException>(() => new ExcelInteropRepair(new OfficeAppInfo(OfficeAppType.Excel) { Version = OfficeVersion.OfficeXP }, _console, _registry, new Bitness()).GenerateScript());
        }

        [Fact]
        public void The_word_plan_follows_the_interface_key_to_its_type_library_in_both_views()
        {
            Classes.Create(@"WOW6432Node\Interface\{00020970-0000-0000-C000-000000000046}\TypeLib").With("", "{00020905-0000-0000-C000-000000000046}").With("Version", "8.7");
            Classes.Create(@"TypeLib\{00020905-0000-0000-C000-000000000046}\8.5");
            Classes.Create(@"TypeLib\{00020905-0000-0000-C000-000000000046}\8.7\0\Win64");
            var info = new OfficeAppInfo(OfficeAppType.Word) { Bitness = OfficeBitness.x86, InstallPath = Path.Combine("/opt", "office", "WINWORD.EXE") };
            var repair = RepairOfficeInteropActionFactory.BuildFor(info, _console);
            Assert.IsType<WordInteropRepair>(repair);

            var plan = new WordInteropRepair(info, _console, _registry, new Bitness { Is64Bit = true });
            plan.WriteExecutionPlanToConsole();

            const string typeLib = @"HKEY_CLASSES_ROOT\TypeLib\{00020905-0000-0000-C000-000000000046}";
            Assert.Equal(new[]
            {
                "Deleting registry key: " + typeLib + @"\8.5",
                "Deleting registry key: " + typeLib + @"\8.7\0\Win64",
                "Creating registry key: " + typeLib + @"\8.7\0\Win32",
                "Setting registry value for key: " + typeLib + @"\8.7\0\Win32\ to " + Path.Combine("/opt", "office") + @"\MSWORD.OLB",
            }, _console.Lines.Where(l => l.StartsWith("Deleting ") || l.StartsWith("Creating ") || l.StartsWith("Setting ")));
            Assert.Contains(_console.Lines, l => l.Contains(string.Format(Resources.ExcelInteropRepair_WriteExecutionPlanToConsole_ActionsPerformed, 4)));
        }

        [Fact]
        public void Applying_a_script_backs_up_each_parent_key_runs_it_elevated_and_removes_the_temp_file_even_on_failure()
        {
            var localAppData = Environment.GetEnvironmentVariable("LOCALAPPDATA");
            var folder = Path.Combine(Path.GetTempPath(), "p016-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("LOCALAPPDATA", folder);
            try
            {
                var files = new FakeFiles();
                var processes = new FakeProcesses();
                new RegistryRepair(files, processes).ExecuteRepairActions("Excel", "script",
                    new[] { @"HKCR\TypeLib\{X}\1.7", @"HKCR\TypeLib\{X}\1.9\0\Win32", @"HKCR\TypeLib\{X}\1.9\0\Win64" }, _console);

                var temp = Assert.Single(files.Written);
                Assert.Equal("script", temp.Value);
                Assert.Equal(new[] { "reg EXPORT \"HKCR\\TypeLib\\{X}\"", "regedit \"" + temp.Key + "\" admin" },
                    processes.Started.Select(s => s.Split(new[] { " \"" + folder }, StringSplitOptions.None)[0]));
                Assert.Equal(new[] { temp.Key }, files.Deleted);

                processes.Fail = true;
                Assert.Throws<ArgumentException>(() => new RegistryRepair(files, processes).ExecuteRepairActions("Word", "s", new[] { @"HKCR\A\B" }, _console));
                Assert.Equal(2, files.Deleted.Count);
            }
            finally
            {
                Environment.SetEnvironmentVariable("LOCALAPPDATA", localAppData);
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Backup_paths_are_the_fewest_parent_keys_that_hold_every_changed_key()
        {
            Assert.Equal(new[] { @"HKCR\TypeLib\{X}", @"HKCR\TypeLib\{Y}\1.0" }, new[]
            {
                @"HKCR\TypeLib\{X}\1.9\0\Win32", @"HKCR\TypeLib\{X}\1.7", @"HKCR\TypeLib\{X}\1.9\0\Win64", @"HKCR\TypeLib\{Y}\1.0\0\",
            }.GetPathsToBackup().OrderBy(p => p));
        }

        [Fact]
        public void Detection_gives_each_office_program_a_default_entry_when_its_program_is_not_found_or_not_a_windows_program()
        {
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, new byte[0x100]);
                _registry.Hive("HKEY_LOCAL_MACHINE").Create(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Winword.exe").With("", file);
                var lookup = new OfficeAppLookup(_registry, new ListLogger());

                var infos = lookup.GetInfoForOfficeApplications().ToList();

                Assert.Equal("Excel Outlook Word PowerPoint", string.Join(" ", infos.Select(i => i.AppType)));
                Assert.All(infos, i => Assert.True(i.Version == OfficeVersion.Office2016_2019_365 && i.Bitness == OfficeBitness.x64 && i.InstallPath == null));
                Assert.StartsWith("Wrong binary type", Assert.Throws<RepairActionException>(() => lookup.GetAppInfo(OfficeAppType.Word)).Message);

                var pe = new byte[0x100];
                pe[0x3c] = 0x40;
                BitConverter.GetBytes(0x00004550u).CopyTo(pe, 0x40);
                BitConverter.GetBytes((ushort)0x8664).CopyTo(pe, 0x44);
                File.WriteAllBytes(file, pe);
                Assert.StartsWith("Unknown Office version", Assert.Throws<RepairActionException>(() => lookup.GetAppInfo(OfficeAppType.Excel, file)).Message);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void The_repair_run_shows_the_window_with_the_detected_programs_and_reports_done_only_when_it_closes_with_true()
        {
            var lookup = new FakeLookup();
            var factory = new FakeWindowFactory { Result = true };
            var executor = new OfficeRepairExecutor(lookup, factory, new ListLogger());

            var done = executor.Execute(new Dictionary<string, string> { ["RepairOfficeInterop"] = "true" });
            Assert.Equal(("Repair done", "Information"), (done.Text, done.Icon));
            Assert.Same(lookup, factory.Lookup);
            Assert.Equal(lookup.Infos, factory.Infos);

            factory.Result = null;
            Assert.Equal("Repair cancelled", executor.Execute(new Dictionary<string, string>()).Text);
        }

        private sealed class FakeLookup : IOfficeAppLookup
        {
            public List<OfficeAppInfo> Infos { get; } = new List<OfficeAppInfo> { new OfficeAppInfo(OfficeAppType.Excel) };
            public OfficeAppInfo GetAppInfo(OfficeAppType appType, string exePath = null) => throw new NotSupportedException();
            public IEnumerable<OfficeAppInfo> GetInfoForOfficeApplications() => Infos;
        }

        private sealed class FakeWindowFactory : IOfficeRepairWindowFactory, IOfficeRepairWindow
        {
            public bool? Result { get; set; }
            public IList<OfficeAppInfo> Infos { get; private set; }
            public IOfficeAppLookup Lookup { get; private set; }

            public IOfficeRepairWindow Create(IList<OfficeAppInfo> officeAppInfos, IOfficeAppLookup officeAppLookup, ILogWriter logWriter)
            {
                Infos = officeAppInfos;
                Lookup = officeAppLookup;
                return this;
            }

            public bool? ShowDialog() => Result;
        }

        private sealed class FakeFiles : IFileSystemService
        {
            public Dictionary<string, string> Written { get; } = new Dictionary<string, string>();
            public List<string> Deleted { get; } = new List<string>();
            public void WriteToFile(string path, string content) => Written[path] = content;
            public bool Exists(string path) => Written.ContainsKey(path);
            public void Delete(string path) => Deleted.Add(path);
        }

        private sealed class FakeProcesses : IExternalProcessExecutor
        {
            public List<string> Started { get; } = new List<string>();
            public bool Fail { get; set; }

            public int ExecuteProcess(ProcessStartInfo processInfo, bool runAsAdmin)
            {
                if (Fail) throw new ArgumentException("could not start " + processInfo.FileName);
                Started.Add(processInfo.FileName + " " + processInfo.Arguments + (runAsAdmin ? " admin" : ""));
                return 0;
            }
        }
    }
}
