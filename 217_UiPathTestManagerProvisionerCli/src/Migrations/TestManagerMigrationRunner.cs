/*
 * Runs the app-settings migrations in a fixed order against one AppSettings object that each
 * migration changes in place. Returns true if any migration reported a change. Connection string
 * parameters must be set through WithConnectionStringParameters before RunMigrationsAsync, or the
 * TrustServerCertificate step is skipped.
 */
using System;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.Migrations.Interfaces;
using UiPath.TestManager.Provisioner.Cli.Services.Interfaces;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Security.DataProtection;

namespace UiPath.TestManager.Provisioner.Cli.Migrations
{
	public class TestManagerMigrationRunner : ITestManagerMigrationRunner
	{
		private readonly IFileSystem _fileSystem;
		private readonly IDataProtector _dataProtector;
		private readonly ITaskCaptureService _taskCaptureService;
		/// <summary>
		/// Not readonly because the fluent setter assigns it after construction; it stays null
		/// until then.
		/// </summary>
		private ConnectionStringParameters _connectionStringParameters; 

		public TestManagerMigrationRunner(IFileSystem fileSystem, IDataProtector dataProtector, ITaskCaptureService taskCaptureService)
		{
			this._fileSystem = fileSystem;
			this._dataProtector = dataProtector;
			this._taskCaptureService = taskCaptureService;
		}

		public ITestManagerMigrationRunner WithConnectionStringParameters(ConnectionStringParameters parameters)
		{
			_connectionStringParameters = parameters;
			return this;
		}

		public async Task<bool> RunMigrationsAsync(AppSettings appSettings)
		{
			Console.WriteLine("Starting update migrations");
			var hasAppliedMigrations = await new Migration_20_04_02_AddTaskCaptureConfig(_fileSystem, _taskCaptureService).MigrateAsync(appSettings);

			// On bools, |= evaluates its right side every time, so each later migration still runs
			// after an earlier one has applied.
			hasAppliedMigrations |= await new Migration_20_10_01_AddStorageConfig(_fileSystem).MigrateAsync(appSettings);
			hasAppliedMigrations |= await new Migration_20_10_02_GenerateEncryptionKey(_dataProtector).MigrateAsync(appSettings);
			hasAppliedMigrations |= await new Migration_21_04_01_EnableBusinessTelemetry().MigrateAsync(appSettings);
			hasAppliedMigrations |= await new Migration_22_04_01_XrayConfiguration().MigrateAsync(appSettings);
			// && short-circuits, so without non-empty parameters this migration is never
			// constructed and adds false.
			hasAppliedMigrations |= _connectionStringParameters != null && !_connectionStringParameters.IsEmptyOrDefault() && await new Migration_23_04_00_Database_TrustServerCertificate(_connectionStringParameters).MigrateAsync(appSettings);
			// Runs after TrustServerCertificate, so it parses the connection string as that step
			// left it.
			hasAppliedMigrations |= await new Migration_23_04_00_Database_EncryptOption().MigrateAsync(appSettings);
			Console.WriteLine("Finished update migrations");
			return hasAppliedMigrations;
		}
	}
}
