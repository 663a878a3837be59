/*
 * Adds Encrypt=false to the Test Management Hub connection string when that string exists and has
 * no Encrypt key. ShouldApplyMigration makes the decision and returns the parsed builder, which
 * MigrateAsync edits and writes back into the settings.
 */
using System;
using System.Data.Common;
using System.Threading.Tasks;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.Migrations.Interfaces;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManager.Provisioner.Cli.Migrations
{
	public class Migration_23_04_00_Database_EncryptOption : IAppSettingsMigration
	{
		public async Task<bool> MigrateAsync(AppSettings appSettings)
		{
			(bool should, var builder) = ShouldApplyMigration(appSettings);

			if (should)
			{
				// This runs only when the key is absent, so an explicit Encrypt value is never
				// overwritten.
				builder.Add("Encrypt", false);
				appSettings.Database.ConnectionStrings.TestManagementHub = builder.ConnectionString;
				Console.WriteLine("Migration_23_04_00_Database_EncryptOption applied. OK. Encrypt Set to false");
				return true;
			}
			else
			{
				Console.WriteLine("Migration_23_04_00_Database_EncryptOption not applied. SKIPPED.");
				return false;
			}
		}

		static (bool, DbConnectionStringBuilder) ShouldApplyMigration(AppSettings appSettings)
		{
			DbConnectionStringBuilder builder = null;
			bool should = false;

			// A null Database, null connection strings or empty/default ones leave should false
			// and builder null, so MigrateAsync does not use the null builder.
			var connectionStrings = appSettings.Database?.ConnectionStrings;

			if (connectionStrings is not null && !connectionStrings.IsEmptyOrDefault())
			{
				builder = new DbConnectionStringBuilder
				{
					ConnectionString = connectionStrings.TestManagementHub
				};
				should = !builder.ContainsKey("Encrypt");
			}

			return (should, builder);
		}
	}
}
