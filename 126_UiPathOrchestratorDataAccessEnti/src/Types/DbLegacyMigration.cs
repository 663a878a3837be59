/*
 * Base class for migrations that need the connection string or application settings, limited by a
 * constructor check to a fixed allowlist of seven migration types. Settings come from a lazily
 * resolved ISettingsProvider. By default it is taken from the ABP IoC container, or it can be
 * supplied through the public Initialize. A connection string passed explicitly wins over the
 * provider's "Default" one.
 */
using System;
using System.Collections.Generic;
using Abp.Dependency;
using System.Data.Entity.Migrations;
using System.Linq;
using UiPath.Orchestrator.DataAccess.Common;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Types
{
    /// <summary>
    /// You should not be using this type of Migration. If you do so we consider it an error.
    /// </summary>
    public abstract class DbLegacyMigration : DbMigration, ILegacyMigration
    {
        private readonly HashSet<Type> _allowedSubclasses = new HashSet<Type>
        {
            typeof(Schedules_Change_Internal_Format),
            typeof(Quartz_Json_Serialization),
            typeof(Update_PasswordComplexity_Setting),
            typeof(Add_Unique_IV_To_Existing_Passwords),
            typeof(Encrypt_Smtp_Password_Settings),
            typeof(Add_DefaultCredentialStores_Table),
            typeof(Update_Licensing_Tables),
        };

        private string _connectionString;
        private Lazy<ISettingsProvider> _settingsProvider;

        protected DbLegacyMigration()
        {
            // GetType returns the runtime type, so a class deriving from an allowed migration is
            // rejected unless it is listed too.
            if (!_allowedSubclasses.Contains(GetType()))
            {
                throw new NotSupportedException("You should not be using ConnectionString/Settings in your migrations, it is likely an error to do so.");
            }

            Initialize();
        }

        /// <summary>
        /// With no string passed in, this reads the "Default" connection string from the provider
        /// on each access.
        /// </summary>
        public string ConnectionString => _connectionString ?? SettingsProvider.GetConnectionString("Default");

        protected ISettingsProvider SettingsProvider => _settingsProvider.Value;

        /// <summary>
        /// Replaces the IoC-based lazy provider, so the container is not consulted afterwards.
        /// Passing a null connection string keeps the fallback to the provider.
        /// </summary>
        public void Initialize(string connectionString, ISettingsProvider settingsProvider)
        {
            _connectionString = connectionString;
            _settingsProvider = new Lazy<ISettingsProvider>(() => settingsProvider);
        }

        protected string GetSecureAppSettingsValue(string key) => SettingsProvider.GetSecureAppSettingsValue(key);

        protected string GetAppSettingsValue(string key) => SettingsProvider.GetAppSettingsValue(key);

        private void Initialize()
        {
            _settingsProvider = new Lazy<ISettingsProvider>(() =>
            {
                var iocManager = IocManager.Instance;
                // Returns null instead of throwing when no provider is registered, so
                // SettingsProvider is then null. Lazy caches that result for this instance.
                if (!iocManager.IsRegistered<ISettingsProvider>())
                {
                    return null;
                }

                return iocManager.Resolve<ISettingsProvider>();
            });
        }
    }
}
