using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Driver.Shared.Logger;
using UiPath.DriverExtensions.Loader;
using UiPath.DriverExtensions.Loader.Adapters;
using UiPath.DriverExtensions.Loader.Adapters.Contracts.BackCompat;
using UiPath.DriverExtensions.Loader.Exceptions;
using Xunit;

namespace Enterprise.Tests.P152
{
    /// <summary>
    /// The loader's logger makes its log folder under the local application data folder when it is
    /// first used; the fixture removes that folder again if the tests made it and it stayed empty.
    /// </summary>
    public sealed class LogFolderFixture : IDisposable
    {
        private readonly string[] _made;

        public LogFolderFixture()
        {
            var root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UiPath");
            _made = new[] { Path.Combine(root, "Logs"), root }.Where(d => !Directory.Exists(d)).ToArray();
        }

        public void Dispose()
        {
            foreach (var dir in _made.Where(d => Directory.Exists(d) && !Directory.EnumerateFileSystemEntries(d).Any()))
            {
                Directory.Delete(dir);
            }
        }
    }

    public class DriverExtensionsLoaderTests : IClassFixture<LogFolderFixture>, IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "p152-" + Guid.NewGuid().ToString("N"));
        private readonly string _driverDir;
        private readonly string _setupDir;
        private readonly string _dll;

        public DriverExtensionsLoaderTests()
        {
            _driverDir = Directory.CreateDirectory(Path.Combine(_root, "driver")).FullName;
            _setupDir = Directory.CreateDirectory(Path.Combine(_root, "setup")).FullName;
            _dll = Path.Combine(_driverDir, "UiPath.DriverExtensions.dll");
            File.Copy(typeof(UiPath.DriverExtensions.DriverExtensionsService).Assembly.Location, _dll);
        }

        public void Dispose() => Directory.Delete(_root, true);

        private class Host : IDriverExtensionsUserInterface, IDriverExtensionsLogger
        {
            public List<IDriverExtensionsMessage> Messages { get; } = new();
            public List<string> Lines { get; } = new();
            public string ShowMessage(IDriverExtensionsMessage message) { Messages.Add(message); return "OK"; }
            public void Log(string message) => Lines.Add(message);
        }

        [Fact]
        public async Task Service_loaded_from_its_folder_reports_status_and_hands_refusals_to_the_host()
        {
            var host = new Host();
            var service = DriverExtensionsServiceFactory.WithConfig(
                new DriverExtensionsServiceConfig(_driverDir, _setupDir, "Studio") { UserInterface = host, Logger = host, Language = "en" })
                .GetDriverExtensionsService();

            Assert.Equal("en", service.Language);
            var status = await service.GetInstallationStatusAsync(InstallationScope.User);
            Assert.Equal(Enum.GetValues<ExtensionType>(), status.ExtensionTypes);
            Assert.False(status[ExtensionType.Chrome].IsInstalled);
            Assert.NotEmpty(status[ExtensionType.Chrome].InstallDisabledReason);

            var handler = service.GetExtensionsHandler(InstallationScope.User);
            handler.SetDefaultInstallMethod(ExtensionType.Chrome, InstallMethodName.ManualPerUser);
            Assert.False(await handler.InstallExtensionAsync(ExtensionType.Chrome));
            Assert.Contains("ManualPerUser", host.Messages.Single().Text);
            Assert.Equal("Error", host.Messages.Single().Icon);
            Assert.Single(host.Lines);
        }

        [Fact]
        public void Invalid_configuration_gives_no_factory_and_a_missing_library_gives_no_service()
        {
            var missing = Path.Combine(_root, "missing");
            Assert.Null(DriverExtensionsServiceFactory.WithConfig(new DriverExtensionsServiceConfig(missing, _setupDir, "Studio")));
            Assert.Null(DriverExtensionsServiceFactory.WithConfig(new DriverExtensionsServiceConfig(_driverDir, missing, "Studio")));
            Assert.Null(DriverExtensionsServiceFactory.WithConfig(new DriverExtensionsServiceConfig(_driverDir, _setupDir, "")));

            File.Delete(_dll);
            Assert.Null(DriverExtensionsServiceFactory.WithConfig(new DriverExtensionsServiceConfig(_driverDir, _setupDir, "Studio")).GetDriverExtensionsService());
        }

        [Fact]
        public void Without_common_deployment_an_empty_installer_name_is_a_valid_configuration()
        {
            Assert.NotNull(DriverExtensionsServiceFactory.WithConfig(
                new DriverExtensionsServiceConfig(_driverDir, _setupDir, "") { EnableUiPathCommonDeployment = false }));
        }

        [Fact]
        public void Legacy_factory_builds_the_service_through_its_older_constructor()
        {
            var host = new Host();
            var config = new DriverExtensionsServiceConfig(_driverDir, _setupDir, "Studio") { UserInterface = host, Logger = host, IsSilent = true, Language = "fr" };

            var service = new DriverExtensionsServiceLegacyFactory(config).GetDriverExtensionsService(_dll);

            Assert.True(service.IsSilent);
            Assert.Equal("fr", service.Language);
            Assert.False(service.GetExtensionsHandler(InstallationScope.Admin).UninstallExtension(ExtensionType.Firefox));
            Assert.Empty(host.Messages);
            Assert.Single(host.Lines);
        }

        [Fact]
        public void Handler_from_a_saved_status_reads_that_status()
        {
            var service = DriverExtensionsServiceFactory.WithConfig(new DriverExtensionsServiceConfig(_driverDir, _setupDir, "Studio")).GetDriverExtensionsService();
            const string json = """
                {"Extensions":{"Edge":{"IsInstalled":true,"CanInstallExtension":true,"InstalledVersion":"23.10",
                  "InstallMethods":[{"Name":"Machine","CanInstall":true}],"Warnings":[{"Title":"Restart","Text":"Restart the browser"}]}}}
                """;

            var edge = service.GetExtensionsHandlerFromJson(json).InstallationStatus[ExtensionType.Edge];

            Assert.True(edge.IsInstalled);
            Assert.True(edge.CanBeUpgraded);
            Assert.Equal("23.10", edge.InstalledVersion);
            Assert.Equal(InstallMethodName.Machine, edge.InstallMethods.Single().Name);
            Assert.Equal("Restart", edge.Warnings.Single().Title);
        }

        private enum Narrow { Chrome }

        [Fact]
        public async Task Guard_turns_a_missing_enum_member_or_library_member_into_a_default()
        {
            Assert.Equal(ExtensionType.Java, EnumConverter.Convert<UiPath.DriverExtensions.ExtensionType, ExtensionType>(UiPath.DriverExtensions.ExtensionType.Java));
            var missingEnum = Assert.Throws<MissingEnumException>(() => EnumConverter.Convert<ExtensionType, Narrow>(ExtensionType.Edge));
            Assert.Equal("Enum value Narrow.Edge is missing.", missingEnum.Message);

            Assert.Equal("", ExceptionGuard.Call(() => EnumConverter.Convert<ExtensionType, Narrow>(ExtensionType.Edge).ToString()));
            Assert.False(ExceptionGuard.Call((Func<bool>)(() => throw new MissingMethodException("gone"))));
            Assert.Empty(ExceptionGuard.Call((Func<List<IWarning>>)(() => throw new MissingMemberException("gone"))));
            Assert.Null(ExceptionGuard.Call((Func<IExtensionStatus>)(() => throw new MissingMemberException("gone"))));
            Assert.False(await ExceptionGuard.Call(() => Task.FromException<bool>(new MissingMethodException("gone"))));
            Assert.Throws<InvalidOperationException>(() => ExceptionGuard.Call((Action)(() => throw new InvalidOperationException())));
        }

        [Fact]
        public void File_writer_appends_formatted_entries_to_the_day_file()
        {
            var logDir = Path.Combine(_root, "logs");
            var writer = new FileLogWriter(new FileLogConfiguration { FileName = "Loader", LogPath = logDir });
            var entry = new LogEntry { Timestamp = new DateTime(2024, 1, 31, 13, 5, 7, 250), Level = LogLevel.Warning, Message = "careful", FileName = "Factory", LineNumber = 12, MemberName = "Build" };

            writer.WriteLog(entry);
            writer.WriteLog(entry);

            var lines = File.ReadAllLines(Path.Combine(logDir, $"{DateTime.Now:yyyy-MM-dd}_Loader.log"));
            Assert.Equal(2, lines.Length);
            Assert.StartsWith($"[13:05:07.250][{Environment.ProcessId}]{{", lines[0]);
            Assert.EndsWith("[W][(" + typeof(Log).Assembly.GetName().Version + ") Factory.cs:12][Build] careful", lines[0]);
            Assert.Equal("", LogEntryExtensions.GetLogLevelPrefix(LogLevel.Off));
        }
    }
}
