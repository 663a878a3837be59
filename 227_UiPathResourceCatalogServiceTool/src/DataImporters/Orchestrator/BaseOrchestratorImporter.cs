/*
 * Holds the connection strings, batch size, bulk settings and logger shared by Orchestrator
 * importers. ExecuteOnOrchestratorConnectionStringsAsync runs a callback against each database in
 * turn, with one connection open at a time. The batch helpers forward a collection to the
 * ExecuteInBatchesAsync extension with the configured or an explicit batch size.
 */
using EFCore.BulkExtensions;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;

namespace UiPath.ResourceCatalogService.Tools.Core.DataImporters.Orchestrator;

public class BaseOrchestratorImporter
{
	private readonly IList<string> _orchestratorConnectionStrings;

	protected readonly int BatchSize;
	protected readonly BulkConfig BulkConfig;
	protected readonly ILogger Logger;
	protected readonly Action<decimal> ProgressLogger;

	protected BaseOrchestratorImporter(IList<string> orchestratorConnectionStrings, BulkConfig bulkConfig, int batchSize, ILogger? logger = null)
	{
		_orchestratorConnectionStrings = orchestratorConnectionStrings;
		BulkConfig = bulkConfig;
		BatchSize = batchSize;
		Logger = logger ?? ConsoleLoggerFactory.CreateLogger(GetType().Name);

		// Progress is a fraction, so 0.25 is logged as 25%.
		ProgressLogger = progress => Logger.LogInformation("ResourceCatalog: Progress: {}%", progress * 100);
	}

	protected async Task<List<T>> ExecuteOnOrchestratorConnectionStringsAsync<T>(Func<SqlConnection, Task<T>> action)
	{
		// Every connection object is created up front, but none is opened yet.
		var orchConnectionStrings = _orchestratorConnectionStrings.Select(cs => new SqlConnection(cs)).ToList();
		try
		{
			var result = new List<T>();
			foreach (var orchConnectionString in orchConnectionStrings)
			{
				// Each connection is opened synchronously and closed before the next one opens. If
				// the callback throws, the remaining databases are skipped and any results already
				// gathered are lost.
				orchConnectionString.Open();
				var actionResult = await action(orchConnectionString);
				await orchConnectionString.CloseAsync();
				result.Add(actionResult);
			}

			return result;
		}
		finally
		{
			// Disposes every connection, including one left open by a failed callback.
			foreach (var x in orchConnectionStrings)
			{
				await x.DisposeAsync();
			}
		}
	}

	protected async Task ExecuteInBatchesAsync<T>(ICollection<T> source, Func<T[], Task> action, string actionName, string logPrefix = "ResourceCatalog:")
	{
		await ExecuteInBatchesAsync(source, BatchSize, action, actionName, logPrefix);
	}

	protected async Task ExecuteInBatchesAsync<T>(ICollection<T> source, int batchSize, Func<T[], Task> action, string actionName, string logPrefix = "ResourceCatalog:")
	{
		await source.ExecuteInBatchesAsync(batchSize, action, actionName, Logger, logPrefix);
	}
}
