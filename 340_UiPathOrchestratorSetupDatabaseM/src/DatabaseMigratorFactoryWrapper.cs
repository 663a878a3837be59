using System;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Helpers;
using Microsoft.Extensions.Configuration;
using System.IO;
using UiPath.Orchestrator.Setup.DatabaseMigration.Configuration;
using System.Threading;

namespace UiPath.Orchestrator.Setup.DatabaseMigration
{
    /// <summary>
    /// Nested domain host for <see cref="DatabaseMigratorFactory"/>.
    /// <see cref="DatabaseMigratorFactory.Create(string, bool, string, bool)"/>
    /// load the targeted connection string using <see cref="ISettingsProvider"/> whereas
    /// DatabaseMigrator actually need the connection string to be only in web.config, not
    /// package.config, since DataAccess uses <see cref="System.Configuration.ConfigurationManager"/>.
    ///
    /// Must not be returned outside of a nested app domain
    /// </summary>
    public sealed class DatabaseMigratorFactoryWrapper : MarshalByRefObject, IDisposable
    {
        /// <summary>
        /// Kept as given, including null or empty, and only applied over the config file's value
        /// when non-empty.
        /// </summary>
        private readonly string _connectionString;
        private readonly string _webConfigPath;

        private IConfigurationRoot _configuration;
        private ISettingsProvider _settingsProvider;
        /// <summary>
        /// 0 until the first Create call, 1 afterwards; switched atomically in Initialize.
        /// </summary>
        private int _initialized;
        private DomainConfigReseter _domainConfigReseter;
        private AssemblyHelper _assemblyHelper;

        /// <summary>
        /// Ctor used to receive command line arguments from UiPath Setup.
        /// </summary>
        /// <param name="connectionString">Override for the connection string</param>
        public DatabaseMigratorFactoryWrapper(string connectionString, string webConfigPath)
        {
            _connectionString = connectionString;
            // Null becomes empty so every later check and config lookup sees the same "no config
            // file" value.
            _webConfigPath = webConfigPath ?? string.Empty;
        }

        /// <summary>
        /// Nested domain hosting wrapper for <see cref="DatabaseMigratorFactory.Create(string, bool, string, bool)"/>.
        /// </summary>
        public DatabaseMigrator Create(
            string hostAdminPassword,
            bool isHostPassOneTime,
            string defaultTenantAdminPassword,
            bool isDefaultTenantPassOneTime)
        {
            // Seed arguments are set on the returned migrator after the factory builds it, so they
            // override whatever the factory set.
            var migrator = Create();

            migrator.SeedArguments.HostAdminPassword = hostAdminPassword;
            migrator.SeedArguments.IsHostPassOneTime = isHostPassOneTime;
            migrator.SeedArguments.DefaultTenantAdminPassword = defaultTenantAdminPassword;
            migrator.SeedArguments.IsDefaultTenantPassOneTime = isDefaultTenantPassOneTime;

            return migrator;
        }

        /// <summary>
        /// Nested domain hosting wrapper for <see cref="DatabaseMigratorFactory.Create()"/>.
        /// </summary>
        public DatabaseMigrator Create()
        {
            Initialize();

            return DatabaseMigratorFactory.Create();
        }

        /// <summary>
        /// Nested domain hosting wrapper for <see cref="DatabaseMigratorFactory.CreateAnalyticsDbMigrator"/>.
        /// </summary>
        /// <param name="analyticsConnectionString">Connection string to be used for analytics DB</param>
        /// <returns><see cref="AnalyticsDatabaseMigrator"/></returns>
        public AnalyticsDatabaseMigrator CreateAnalyticsDbMigrator(string analyticsConnectionString = null)
        {
            Initialize();

            // A null argument goes straight to SetConnectionString, which decides how the
            // "Insights" entry is treated; passing a value overrides the one from config.
            _configuration.SetConnectionString("Insights", analyticsConnectionString);

            return DatabaseMigratorFactory.CreateAnalyticsDbMigrator();
        }

        /// <summary>
        /// Nested domain hosting wrapper for <see cref="DatabaseMigratorFactory.CreateTestAutomationDbMigrator"/>.
        /// </summary>
        /// <param name="testAutomationConnectionString">Connection string to be used for testAutomation DB</param>
        /// <returns><see cref="TestAutomationDbMigrator"/></returns>
        public TestAutomationDbMigrator CreateTestAutomationDbMigrator(string testAutomationConnectionString = null)
        {
            Initialize();

            // Same rule as for "Insights": a null argument is passed through unchanged, and a
            // value replaces the configured "TestAutomation" string.
            _configuration.SetConnectionString("TestAutomation", testAutomationConnectionString);

            return DatabaseMigratorFactory.CreateTestAutomationDbMigrator();
        }

        /// <summary>
        /// Clean-up.
        /// </summary>
        public void Dispose()
        {
            // Both helpers stay null when no config path was given, hence the null-conditional
            // calls.
            _domainConfigReseter?.Dispose();
            _assemblyHelper?.Dispose();
        }

        private void Initialize()
        {
            // Only the first caller runs the setup, even under concurrent calls; later callers
            // return at once and may proceed before the first caller has finished.
            if (Interlocked.CompareExchange(ref _initialized, 1, 0) == 0)
            {
                // Domain config redirection and assembly probing need a config file path; without
                // one, only the configuration builder below runs.
                if (!string.IsNullOrWhiteSpace(_webConfigPath))
                {
                    _domainConfigReseter = new DomainConfigReseter(AppDomain.CurrentDomain, _webConfigPath);

                    var directoryName = Path.GetDirectoryName(_webConfigPath);
                    if (!string.IsNullOrWhiteSpace(directoryName))
                    {
                        var binPath = Path.Combine(directoryName, "bin");
                        // Probes "bin" next to the config file when it exists, otherwise the
                        // config folder itself.
                        var searchPath = Directory.Exists(binPath) ? binPath : directoryName;

                        _assemblyHelper = new AssemblyHelper(AppDomain.CurrentDomain, searchPath);
                    }
                }

                var configurationBuilder = new ConfigurationBuilder();
                configurationBuilder.AddAppConfigSections(_webConfigPath);
                configurationBuilder.AddFlavorConfiguration();
                configurationBuilder.AddSetupSettings();

                _configuration = configurationBuilder.Build();

                // An explicit connection string replaces "Default" and blanks "Insights", so
                // analytics is not taken from the config file unless set later through
                // CreateAnalyticsDbMigrator.
                if (!string.IsNullOrEmpty(_connectionString))
                {
                    _configuration.SetConnectionString("Default", _connectionString);
                    _configuration.SetConnectionString("Insights", string.Empty);
                }

                _settingsProvider = new ConfigurationSettingsProvider(_configuration);

                // Runs only after the settings provider holds the final connection strings, so
                // registered components see the overrides.
                DatabaseMigratorFactory.RegisterComponents(_webConfigPath, _settingsProvider, null);
            }
        }
    }
}
