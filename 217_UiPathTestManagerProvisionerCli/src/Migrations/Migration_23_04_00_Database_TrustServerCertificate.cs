/*
 * Turns on TrustServerCertificate in the Test Management Hub connection string when the injected
 * parameters ask for it and the string lacks it. The string is parsed with
 * SqlConnectionStringBuilder, updated and written back. The result reports whether a change was
 * made.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.Migrations.Interfaces;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using Microsoft.Data.SqlClient;

namespace UiPath.TestManager.Provisioner.Cli.Migrations;

public class Migration_23_04_00_Database_TrustServerCertificate : IAppSettingsMigration
{
	private readonly ConnectionStringParameters _parameters;

	public Migration_23_04_00_Database_TrustServerCertificate(ConnectionStringParameters parameters)
	{
		this._parameters = parameters;
	}

	public async Task<bool> MigrateAsync(AppSettings appSettings)
	{
		var (should, testManagerBuilder) = ShouldApplyMigration(appSettings);

		if (should)
		{
			// should is true only when the parameter equals true, so GetValueOrDefault yields true
			// here.
			testManagerBuilder.TrustServerCertificate = _parameters.TrustServerCertificate.GetValueOrDefault();
			appSettings.Database.ConnectionStrings.TestManagementHub = testManagerBuilder.ConnectionString;
			Console.WriteLine("Migration_23_04_00_Database_TrustServerCertificate applied. OK. TrustServerCertificate changed to {0}", testManagerBuilder.TrustServerCertificate);
			return true;
		}
		else
		{
			Console.WriteLine("Migration_23_04_00_Database_TrustServerCertificate not applied. SKIPPED.");
			return false;
		}
	}

	(bool should, SqlConnectionStringBuilder testManagerBuilder) ShouldApplyMigration(AppSettings appSettings)
	{
		SqlConnectionStringBuilder testManagerBuilder = null;
		bool should = false;

		var connectionStrings = appSettings.Database?.ConnectionStrings;

		if (connectionStrings is not null && !connectionStrings.IsEmptyOrDefault())
		{
			testManagerBuilder = new SqlConnectionStringBuilder(connectionStrings.TestManagementHub);
			// Example: a string without TrustServerCertificate reads as false. A parameter of true
			// makes should true, while null or false changes nothing, so this step can only enable
			// the flag and never clears it.
			should = !testManagerBuilder.TrustServerCertificate && _parameters?.TrustServerCertificate == true;
		}

		return (should, testManagerBuilder);
	}
}
